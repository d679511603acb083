using DrawTools;
namespace DrawToolsWindows
{
	/// <summary>
	/// Dialog for a string kept as a table of its points, made new or modified: the string form
	/// under its own name, so its texts come from its own entries.
	/// </summary>
	internal class FrmStringTable : FrmString
	{
		public FrmStringTable(DrawAreaControl drawArea, string help) : base(drawArea, help)
		{
			base.Name = "FrmStringTable";
			this.Text = "String Table";
		}
	}
}
