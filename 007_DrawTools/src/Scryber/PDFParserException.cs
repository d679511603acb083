using System;
namespace Scryber
{
    /// <summary>
    /// Represents a generic error that occured during the parsing of a document
    /// </summary>
    [Serializable]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class PDFParserException : PDFException
    {
        public PDFParserException() : base() { }
        public PDFParserException(string message) : base(message) { }
        public PDFParserException(string message, System.Exception inner) : base(message, inner) { }
        /// <summary>
        /// Needed so the runtime can rebuild this exception when it is deserialized, because the
        /// class is marked Serializable.
        /// </summary>
        protected PDFParserException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
