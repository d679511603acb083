/*
 * Bit flags for ellipsis placement; Middle combines End and Start.
 */
using System;
using System.IO;

namespace ControlLib
{
  [Flags]
  public enum EllipsisFormat
  {
    None = 0x00,
    End = 0x01,
    Start = 0x02,
    Middle = End | Start,
    Path = 0x04,
    Word = 0x08,
  }
}
