namespace ControlLib
{
  /// <summary>
  /// Direction in which scrolling text moves.
  /// </summary>
  public enum ScrollDirection
  {
    /// <summary>
    /// As the first member, RightToLeft is the default zero value.
    /// </summary>
    RightToLeft,
    LeftToRight,
    Bouncing,
  }

  /// <summary>
  /// Kind of message shown to the user.
  /// </summary>
  public enum TypeOfMessage
  {
    Success,
    Warning,
    Error,
  }

  /// <summary>
  /// Vertical placement of text.
  /// </summary>
  public enum VerticleTextPosition
  {
    Top,
    Center,
    Botom,
  }
}
