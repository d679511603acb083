/*
 * Holds one row of a bearing or distance rounding table as a serializable item: a name, the
 * distance where the row starts, and the rounding step kept as text in Contents.
 * AnnotationData.LoadAnnotationFile builds these rows from start and rounding pairs. The two
 * classes mirror each other, but their GetRounding methods treat empty and culture-formatted text
 * differently.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

using Base;

namespace CommonSettings.Annotation
{
	#region Bearing Rounding Data Item
	/// <summary>
	/// Class of data stored with each row of cells
	/// </summary>
	[Serializable]
	[ComVisible(false)]
	public class BearingRoundingItem:IDisposable
	{
		/// <summary>
		/// XmlSerializer writes Key, NameText and Distance as attributes, and writes Contents as a
		/// child element because it has no attribute.
		/// </summary>
		[XmlAttribute]
		public int Key;
		[XmlAttribute]
		public string NameText = null;
		[XmlAttribute]
		public double Distance = 0.0;

		public string Contents = null;

		public BearingRoundingItem()
		{
		}
		public BearingRoundingItem(string name, double dist, string content)
		{
			this.NameText = name;
			this.Distance = dist;
			this.Contents = content;
		}
		public void Dispose(bool dispose)
		{
			if (dispose)
				Dispose();
		}
		public void Dispose()
		{
		}
		public void Clear()
		{
			this.Key = 10;
		}
		public void CopyTo(DistanceRoundingItem data)
		{
			data.Key = this.Key;
			data.NameText = this.NameText;
			data.Distance = this.Distance;
			data.Contents = this.Contents;
		}
		/// <summary>
		/// Empty or unparsable text resets Distance to 0.0 rather than keeping the previous value.
		/// </summary>
		public void SetDistance(string data)
		{
			if (!string.IsNullOrEmpty(data))
			{
				double distance = 0.0;
				if (double.TryParse(data, out distance))
				{
					this.Distance = distance;
					return;
				}
			}
			this.Distance = 0.0;
		}
		/// <summary>
		/// Returns 0 when Contents is empty or unparsable, because TryParse writes 0 on failure;
		/// "0.5" gives 0.5 under a culture that uses '.' as its decimal separator.
		/// </summary>
		public double GetRounding()
		{
			double r = 0.0;
			if (!string.IsNullOrEmpty(this.Contents))
			{
				double.TryParse(this.Contents, out r);
				return r;
			}

			return r;
		}
		/// <summary>
		/// A row is valid unless both its name and its rounding text are empty.
		/// </summary>
		public bool IsValidName()
		{
			if (string.IsNullOrEmpty(this.NameText) && string.IsNullOrEmpty(this.Contents))
				return false;
			return true;
		}
		public string GetDisplayData()
		{
			return NameText + "\t" + Distance.ToString() + "\t" + Contents + "\r\n";
		}
		public string GetDisplayValue()
		{
			return Contents;
		}
	}
	#endregion

	#region Distance Rounding Data Item
	/// <summary>
	/// Class of data stored with each row of cells
	/// </summary>
	[Serializable]
	[ComVisible(false)]
	public class DistanceRoundingItem : IDisposable
	{
		[XmlAttribute]
		public int Key;
		[XmlAttribute]
		public string NameText = null;
		[XmlAttribute]
		public double Distance = 0.0;

		public string Contents = null;

		public DistanceRoundingItem()
		{
		}
		public DistanceRoundingItem(string name, double distance, string content)
		{
			this.NameText = name;
			this.Distance = distance;
			this.Contents = content;
		}
		public void Dispose(bool dispose)
		{
			if (dispose)
				Dispose();
		}
		public void Dispose()
		{
		}
		public void Clear()
		{
			this.Key = 10;
		}
		public void CopyTo(DistanceRoundingItem data)
		{
			data.Key = this.Key;
			data.NameText = this.NameText;
			data.Distance = this.Distance;
			data.Contents = this.Contents;
		}
		public void SetDistance(string data)
		{
			if (!string.IsNullOrEmpty(data))
			{
				double distance = 0.0;
				if (double.TryParse(data, out distance))
				{
					this.Distance = distance;
					return;
				}
			}
			this.Distance = 0.0;
		}
		public double GetRounding()
		{
			// The 0.001 default applies only when Contents is empty; text that fails to parse
			// still yields 0 because TryParse overwrites r. Contents first goes through
			// Translate.TranslateNumberString with the current culture's currency decimal
			// separator.
			double r = 0.001;
			if (!string.IsNullOrEmpty(this.Contents))
			{
				double.TryParse(Translate.TranslateNumberString(this.Contents, System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencyDecimalSeparator), out r);
			}

			return r;
		}
		public bool IsValidName()
		{
			if (string.IsNullOrEmpty(this.NameText) && string.IsNullOrEmpty(this.Contents))
				return false;
			return true;
		}
		/// <summary>
		/// Produces one tab-separated line ending in CRLF; for example, name A, distance 10 and
		/// contents 5 give "A", "10" and "5" separated by tabs.
		/// </summary>
		public string GetDisplayData()
		{
			return NameText + "\t" + Distance.ToString() + "\t" + Contents + "\r\n";
		}
		public string GetDisplayValue()
		{
			return Contents;
		}
	}
	#endregion
}
