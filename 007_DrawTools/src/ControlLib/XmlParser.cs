/*
 * Enums for the kind of an XML token and the severity of a message.
 */
using System;

// enum XmlTokenType
// enum TypeOfMessage

namespace ControlLib
{
    public enum TypeOfMessage
    {
        Success,
        Warning,
        Error
    };
    public enum XmlTokenType
    {
        None,
        SpecialChar,
        Escape,
        Comment,
        Element,
        Attribute,
        Value
    }
}
