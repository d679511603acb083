namespace ControlBase
{
	using System;
	using System.Collections.Generic;
	using Base.Images;

	/// <summary>
	/// One entry of a pick list: a key, a short name and a long name. Lists bind to it by the
	/// member names DisplayMember and KeyMember give; the value member hands back the entry
	/// itself, so a control's SelectedValue is the whole entry.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class ListEntityBase
	{
		private long _key;
		private string _shortName = "";
		private string _longName = "";
		private int _imageKey;
		private bool _inJob;
		private Type _parentType;
		private readonly Dictionary<string, BitmapObject> _images = new Dictionary<string, BitmapObject>();

		public ListEntityBase()
		{
		}

		/// <summary>
		/// An entry with one name, shown as its long name too.
		/// </summary>
		public ListEntityBase(long key, string shortName)
		{
			this.Key = key;
			this.ShortName = shortName;
			this.LongName = shortName;
		}

		public ListEntityBase(long key, string shortName, string longName)
		{
			this.Key = key;
			this.ShortName = shortName;
			this.LongName = longName;
		}

		/// <summary>
		/// An entry standing for a list of entries of the given type.
		/// </summary>
		public ListEntityBase(Type type)
		{
			this._parentType = type;
		}

		public long Key
		{
			get{return _key;}
			set{_key = value;}
		}

		public string ShortName
		{
			get{return _shortName;}
			set{_shortName = value;}
		}

		public string LongName
		{
			get{return _longName;}
			set{_longName = value;}
		}

		/// <summary>
		/// Index of the entry's picture in the list's image list.
		/// </summary>
		public int ImageKey
		{
			get{return _imageKey;}
			set{_imageKey = value;}
		}

		/// <summary>
		/// True when the entry already belongs to the open job.
		/// </summary>
		public bool InJob
		{
			get{return _inJob;}
			set{_inJob = value;}
		}

		/// <summary>
		/// Type of the entries of the list this entry stands for.
		/// </summary>
		public Type ParentType
		{
			get{return _parentType;}
		}

		/// <summary>
		/// The entry itself, for use as the value member of a bound list.
		/// </summary>
		public ListEntityBase Entity
		{
			get{return this;}
		}

		/// <summary>
		/// True when name is the entry's short name; two empty names are the same.
		/// </summary>
		public bool IsSameName(string name)
		{
			if (string.IsNullOrEmpty(name))
				return string.IsNullOrEmpty(ShortName);
			return name == ShortName;
		}

		/// <summary>
		/// The entry's picture, e.g. the line style of a layer.
		/// </summary>
		public void SetImage(BitmapObject image)
		{
			SetImage("", image);
		}

		/// <summary>
		/// A picture of one size ("s" small, "l" large).
		/// </summary>
		public void SetImage(string size, BitmapObject image)
		{
			_images[size] = image;
		}

		/// <summary>
		/// The picture set without a size, or null.
		/// </summary>
		public BitmapObject GetImage()
		{
			return GetImage("");
		}

		/// <summary>
		/// The picture of that size; the one set without a size when there is none of it, else
		/// null.
		/// </summary>
		public BitmapObject GetImage(string size)
		{
			BitmapObject image;
			if (_images.TryGetValue(size, out image) || _images.TryGetValue("", out image))
				return image;
			return null;
		}

		/// <summary>
		/// Name of the member a list shows; entries show their short name unless they say otherwise.
		/// </summary>
		public virtual string DisplayMember()
		{
			return "ShortName";
		}

		/// <summary>
		/// Name of the member a list takes as the value of an entry.
		/// </summary>
		public virtual string KeyMember()
		{
			return "Entity";
		}

		public virtual void Copy(ListEntityBase data)
		{
			this.Key = data.Key;
			this.ShortName = data.ShortName;
			this.LongName = data.LongName;
			this.ImageKey = data.ImageKey;
			this.InJob = data.InJob;
			this._parentType = data.ParentType;
		}

		/// <summary>
		/// The text the entry is shown with.
		/// </summary>
		public override string ToString()
		{
			return DisplayMember() == "ShortName" ? ShortName : LongName;
		}
	}
}
