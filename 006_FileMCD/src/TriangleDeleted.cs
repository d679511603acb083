using System;
using System.Xml.Serialization;

namespace File_MCD
{
    /// <summary>
    /// A surface triangle the user deleted, kept by its three point numbers in the surface XML.
    /// </summary>
    [Serializable()]
    public class TriangleDeleted
    {
        [XmlAttribute]
        public uint Key01;
        [XmlAttribute]
        public uint Key02;
        [XmlAttribute]
        public uint Key03;

        public TriangleDeleted()
        {
        }

        public TriangleDeleted(uint[] data)
        {
            Key01 = data[0];
            Key02 = data[1];
            Key03 = data[2];
        }

        /// <summary>
        /// From the "a-b-c" text shown in the triangle table.
        /// </summary>
        public TriangleDeleted(string data)
        {
            uint[] keys = MCDtools.GetLinkPoints(data);
            if (keys != null && keys.Length >= 3)
            {
                Key01 = keys[0];
                Key02 = keys[1];
                Key03 = keys[2];
            }
        }

        private bool HasKey(uint key)
        {
            return Key01 == key || Key02 == key || Key03 == key;
        }

        /// <summary>
        /// True when data names the same three points, in any order.
        /// </summary>
        public bool IsEqual(uint[] data)
        {
            return data.Length >= 3 && HasKey(data[0]) && HasKey(data[1]) && HasKey(data[2]);
        }

        public void RenamePoint(uint oldptno, uint newptno)
        {
            if (Key01 == oldptno)
            {
                Key01 = newptno;
            }
            if (Key02 == oldptno)
            {
                Key02 = newptno;
            }
            if (Key03 == oldptno)
            {
                Key03 = newptno;
            }
        }

        public override string ToString()
        {
            return string.Format("{0}-{1}-{2}", Key01, Key02, Key03);
        }
    }
}
