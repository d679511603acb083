/*
 * Stores one context entry as public fields: a key, its display text, a count and a check flag,
 * all set by the constructor.
 */
namespace ControlBase
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class ContextItem
	{
		public string contextKey;
		public string contextDisplayText;
		public int contextKeyCount;
		public bool contextKeyCheck;

		public ContextItem(string key, string text, int count, bool check)
		{
			this.contextKey			= key;
			this.contextDisplayText	= text;
			this.contextKeyCount	= count;
			this.contextKeyCheck	= check;
		}
	}
}
