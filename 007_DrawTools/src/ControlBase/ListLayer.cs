/*
 * Describes one drawing layer for list display: its identity, visibility and plot flags, line
 * style, colour and per-entity counters. Setting ID also sets the base Key, and LayerName reads
 * and writes the base ShortName, which DisplayMember names as the column that lists show. Copy
 * carries over the layer settings but not the counters, LastPoint, New, Deleted, DeleteNotAllowed,
 * OffsetForImage or DefaultEntry. ClearCounts and EntityCount work only on the counters.
 */
namespace ControlBase
{
	using System.Windows.Forms;
	using System.Drawing;
	using System.Drawing.Printing;
	using System.Runtime.InteropServices;
	using Base;

	[System.Runtime.InteropServices.ComVisible(false)]
	public class ListLayer : ListEntityBase
	{
		private long _id;
		public long ID
		{
			get{return _id;}
			// The chained assignment gives Key the same value as the new ID.
			set{this.Key = _id = value;}
		}

		private bool _visible;
		public bool Visible
		{
			get{return _visible;}
			set{_visible = value;}
		}
		
		private bool _active;
		public bool Active
		{
			get{return _active;}
			set{_active = value;}
		}
		
		private bool _new;
		public bool New
		{
			get{return _new;}
			set{_new = value;}
		}

		private bool _deleted;
		public bool Deleted
		{
			get{return _deleted;}
			set{_deleted = value;}
		}

		private bool _deleteNotAllowed;
		public bool DeleteNotAllowed
		{
			get{return _deleteNotAllowed;}
			set{_deleteNotAllowed = value;}
		}
		
		private bool _breakline;
		public bool Breakline
		{
			get{return _breakline;}
			set{_breakline = value;}
		}
		
		private bool _plot;
		public bool Plot
		{
			get{return _plot;}
			set{_plot = value;}
		}
		
		private bool _annotate;
		public bool Annotate
		{
			get{return _annotate;}
			set{_annotate = value;}
		}
		
		private int _colour;
		public int Colour
		{
			get{return _colour;}
			set{_colour = value;}
		}

		private int _linetype;
		public int Linetype
		{
			get{return _linetype;}
			set{_linetype = value;}
		}

		private string _linetypename;
		
		private double _linewidth;
		public double Linewidth
		{
			get{return _linewidth;}
			set{_linewidth = value;}
		}
		public int LayerAttribute;
		
		private Base.Drawing.Color _color;
		public Base.Drawing.Color LayerColor
		{
			get{return _color;}
			set{_color = value;}
		}

		private bool _plotPointNo;
		public bool PlotPointNo
		{
			get{return _plotPointNo;}
			set{_plotPointNo = value;}
		}

		private bool _plotPointCross;
		public bool PlotPointCross
		{
			get{return _plotPointCross;}
			set{_plotPointCross = value;}
		}
		
		private bool _plotPointHeight;
		public bool PlotPointHeight
		{
			get{return _plotPointHeight;}
			set{_plotPointHeight = value;}
		}

		private bool _plotPointCode;
		public bool PlotPointCode
		{
			get{return _plotPointCode;}
			set{_plotPointCode = value;}
		}

		private bool _frozen;
		public bool Frozen
		{
			get{return _frozen;}
			set{_frozen = value;}
		}

		public string LayerName
		{
			get{return this.ShortName;}
			set{this.ShortName = value;}
		}

		/// <summary>
		/// A layer entry has only its short name (the layer name), so lists show that.
		/// </summary>
		public override string DisplayMember()
		{
			return "ShortName";
		}

		public string LinetypeName
		{
			get {return _linetypename;}
			set {_linetypename = value;}
		}

		public int Points;
		public int Lines;
		public int Arcs;
		public int Texts;
		public int References;
		public uint LastPoint;
		public bool OffsetForImage;
		public bool DefaultEntry;
		public bool ValidLinetype = true;

		/// <summary>
		/// Does not set LayerName or Visible, so Visible stays false, unlike in the other two
		/// constructors.
		/// </summary>
		public ListLayer(long key, string linetypename, bool offset)
		{
			// The ID setter writes Key again, so both end up equal to key.
			this.Key = this.ID = key;
			this.LinetypeName = linetypename;
			this.OffsetForImage = offset;
		}

		public ListLayer(long key, string name)
		{
			this.Key = this.ID = key;
			this.LayerName	= name;
			this.Visible	= true;
		}

		/// <summary>
		/// Builds a placeholder layer. For example, data 7 gives the name "NEWLAYER_7", Key and ID
		/// 7, and marks it New and visible.
		/// </summary>
		public ListLayer(long data)
		{
			this.LayerName	= "NEWLAYER_" + data.ToString();
			this.Key = this.ID    = data;
			this.New			= true;
			this.Visible		= true;
		}

		/// <summary>
		/// base.Copy handles the base members first. Setting ID below updates Key again through the
		/// ID setter.
		/// </summary>
		public void Copy(ListLayer data)
		{
			base.Copy(data);

			this.ID				= data.ID;
			this.LayerName		= data.LayerName;
			this.Visible		= data.Visible;
			this.Active			= data.Active;
			this.Colour			= data.Colour;
			this.Linetype		= data.Linetype;
			this.Plot			= data.Plot;
			this.Breakline		= data.Breakline;
			this.Linewidth		= data.Linewidth;
			this.Annotate		= data.Annotate;
			this.LayerAttribute	= data.LayerAttribute;

			this.LayerColor		= data.LayerColor;

			this.PlotPointNo	= data.PlotPointNo;
			this.PlotPointCross	= data.PlotPointCross;
			this.PlotPointHeight= data.PlotPointHeight;
			this.PlotPointCode	= data.PlotPointCode;

			this.Frozen			= data.Frozen;

			this.LinetypeName	= data.LinetypeName;
			this.ValidLinetype	= data.ValidLinetype;
		}

		/// <summary>
		/// Resets the five entity counters and LastPoint, and leaves every layer setting as it is.
		/// </summary>
		public void ClearCounts()
		{
			this.Points		= 0;
			this.Lines		= 0;
			this.Arcs		= 0;
			this.Texts		= 0;
			this.References	= 0;
			this.LastPoint	= 0;
		}

		public int EntityCount()
		{
			// Adds the five counters in int arithmetic, so in the default unchecked context a
			// total above int.MaxValue wraps to a negative number.
			return (this.Points + this.Lines + this.Arcs + this.Texts + this.References);
		}

		/// <summary>
		/// If colix does not parse as an integer (null included), col stays 0, so colour index 0 is
		/// used. Both the index and the colour from ListColour.GetColour go straight into the
		/// backing fields.
		/// </summary>
		public void SetColor(string colix)
		{
			int col = 0;

			int.TryParse(colix, out col);

			ListColour acolour = new ListColour(col);

			this._color  = acolour.GetColour(col);
            this._colour = col;
		}
	}
}
