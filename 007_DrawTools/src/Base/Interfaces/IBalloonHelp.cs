using System;

namespace Base.Interfaces
{
	/// <summary>
	/// A help balloon: a caption and content shown at a point for Timeout milliseconds.
	/// </summary>
	public interface IBalloonHelp : IDisposable
	{
		string Caption { get; set; }
		string Content { get; set; }
		int Timeout { get; set; }
		/// <summary>
		/// Longest line in characters before the content wraps at SplitCharacter.
		/// </summary>
		int CharacterCutOff { get; }
		char SplitCharacter { get; }

		void SetIcon(int icon);
		void SetDefaults();
		void Show(int x, int y);
	}
}
