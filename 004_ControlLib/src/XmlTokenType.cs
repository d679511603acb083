using System;
using System.Xml;

namespace ControlLib
{
  /// <summary>
  /// Represents a Xml Token type definition.
  /// </summary>
  public enum XmlTokenType
  {
    /// <summary>
    /// None is the zero value, so an unset token type reads as None.
    /// </summary>
    None,
    SpecialChar,
    Escape,
    Comment,
    Element,
    Attribute,
    Value,
  }
} // Name space
