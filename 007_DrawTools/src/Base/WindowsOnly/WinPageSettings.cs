using System.Drawing.Printing;

namespace Base.WindowsOnly
{
	/// <summary>
	/// Page of a printer (System.Drawing.Printing.PageSettings); the printable area is in
	/// hundredths of an inch. Without a valid printer there is no page to read, and the values
	/// stay empty.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class WinPageSettings : Base.PageSettings
	{
		private System.Drawing.Printing.PageSettings page;

		public WinPageSettings(object pageSettings)
		{
			page = pageSettings as System.Drawing.Printing.PageSettings;
			if (page != null && page.PrinterSettings.IsValid)
				Read();
		}

		/// <summary>
		/// Chooses the printer's paper of that name (when it has one) and the orientation, then
		/// reads the printable area back.
		/// </summary>
		public override void Set(string pageSize, bool portrait)
		{
			if (page == null || !page.PrinterSettings.IsValid)
				return;
			foreach (PaperSize paper in page.PrinterSettings.PaperSizes)
			{
				if (string.Compare(paper.PaperName, pageSize, true) == 0 || string.Compare(paper.Kind.ToString(), pageSize, true) == 0)
				{
					page.PaperSize = paper;
					break;
				}
			}
			page.Landscape = !portrait;
			Read();
		}

		private void Read()
		{
			// The platform already turns the area for landscape.
			System.Drawing.RectangleF area = page.PrintableArea;
			PrintableArea = new Base.Drawing.RectangleF(area.X, area.Y, area.Width, area.Height);
			Landscape = page.Landscape;
		}
	}
}
