/*
 * A message carrying either a command string or a numeric type, plus a parent id. The == and !=
 * operators compare content: when the left operand's Type is non-zero only the types are compared,
 * otherwise only the commands. Equals and GetHashCode keep reference identity.
 */
using System;
using System.Runtime.InteropServices;

namespace Base
{
    [ComVisible(false)]
    public class MessageBase
    {
        public string Command;
        public int Type;
        /// <summary>
        /// Stays -1 unless a constructor sets a parent.
        /// </summary>
        public int Parent = -1;

        public MessageBase()
        {
            Command = null;
            Type = 0;
        }

        public MessageBase(string cmd, int parent)
        {
            Command = cmd;
            Type = 0;
            Parent = parent;
        }

        public MessageBase(int typ, int parent)
        {
            Command = null;
            Type = typ;
            Parent = parent;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(Object obj)
        {
            return base.Equals(obj);
        }

        /// <summary>
        /// Returns true when exactly one side is null and false when both are null, matching ==.
        /// The null checks compare references and do not call operator ==.
        /// </summary>
        public static bool operator !=(MessageBase a, MessageBase b)
        {
            if ((object)a == null || (object)b == null)
                return a != (object)b;
            if (a.Type != 0)
                return (a.Type != b.Type);
            else
                return (a.Command != b.Command);
        }

        public static bool operator ==(MessageBase a, MessageBase b)
        {
            // object.Equals calls Equals, which is reference equality here. So the same instance
            // or two nulls give true before any field is read.
            if (object.Equals(a, b))
                return true;
            if ((object)a == null || (object)b == null)
                return false;
            // The left operand decides which field is compared: with a.Type 3 and b.Type 0 the
            // result is false, while with a.Type 0 the commands are compared even if b has a type.
            if (a.Type != 0)
                return a.Type == b.Type;
            else
                return a.Command == b.Command;
        }
    }
}
