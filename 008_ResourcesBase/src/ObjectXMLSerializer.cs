/*
 * Converts objects of type T to and from XML text, gzip-compressed XML or BinaryFormatter output.
 * Every file, isolated-store and stream entry point funnels into LoadStream or SaveStream, which
 * pick the encoding by SerializedFormat. All XML goes through CreateSerializer, and written XML
 * goes through WriteXml as indented UTF-8 without a byte order mark. The secure-string pair wraps
 * that same XML text in SpecialText encryption keyed by file name, version and release, so a
 * string reads back only with the triple it was written with.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.IO.IsolatedStorage;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace ResourcesBase
{
    /// <summary>
    /// Loads and saves an object of type T as an XML document, a gzip-compressed XML document or a
    /// binary stream, from a file, an isolated store, a stream or a string.
    /// </summary>
    public static class ObjectXMLSerializer<T> where T : class
    {
        #region Load

        /// <summary>
        /// Reads plain XML with no extra types. The file must exist, because FileMode.Open throws
        /// otherwise.
        /// </summary>
        public static T Load(string path)
        {
            return Load(path, SerializedFormat.Document, null);
        }

        public static T Load(string path, SerializedFormat format)
        {
            return Load(path, format, null);
        }

        public static T Load(string path, SerializedFormat format, Type[] extraTypes)
        {
            // The stream is opened read-only and closed by the using block, whether LoadStream
            // returns or throws.
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                return LoadStream(stream, format, extraTypes);
            }
        }

        public static T Load(string path, IsolatedStorageFile store, SerializedFormat format)
        {
            using (IsolatedStorageFileStream stream = new IsolatedStorageFileStream(path, FileMode.Open, FileAccess.Read, store))
            {
                return LoadStream(stream, format, null);
            }
        }

        public static T LoadStream(Stream stream, SerializedFormat format)
        {
            return LoadStream(stream, format, null);
        }

        private static T LoadStream(Stream stream, SerializedFormat format, Type[] extraTypes)
        {
            // Any format other than Binary and DocumentCompressed is read as plain XML.
            switch (format)
            {
                case SerializedFormat.Binary:
                    return (T)new BinaryFormatter().Deserialize(stream);
                case SerializedFormat.DocumentCompressed:
                    // leaveOpen true keeps the caller's stream alive when the gzip wrapper is
                    // disposed; the caller's own using block closes it.
                    using (GZipStream zip = new GZipStream(stream, CompressionMode.Decompress, true))
                    {
                        return (T)CreateSerializer(extraTypes).Deserialize(zip);
                    }
                default:
                    return (T)CreateSerializer(extraTypes).Deserialize(stream);
            }
        }

        public static T LoadFromString(string xml)
        {
            // The XML is read as text, so the encoding named in its declaration plays no part.
            using (StringReader reader = new StringReader(xml))
            {
                return (T)CreateSerializer(null).Deserialize(reader);
            }
        }

        /// <summary>
        /// Reads an object from a string written by SaveToSecureString with the same file name,
        /// version and release.
        /// </summary>
        public static T LoadFromSecureString(string data, string fileName, int version, int release)
        {
            return LoadFromString(SpecialText.Decrypt(data, SpecialText.FileKey(fileName, version, release)));
        }

        #endregion

        #region Save

        public static void Save(T data, string path)
        {
            Save(data, path, SerializedFormat.Document, null);
        }

        public static void Save(T data, string path, SerializedFormat format)
        {
            Save(data, path, format, null);
        }

        public static void Save(T data, string path, SerializedFormat format, Type[] extraTypes)
        {
            // FileMode.Create truncates an existing file before writing, or creates it when
            // missing.
            using (FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                SaveStream(data, stream, format, extraTypes);
            }
        }

        public static void Save(T data, string path, IsolatedStorageFile store, SerializedFormat format)
        {
            using (IsolatedStorageFileStream stream = new IsolatedStorageFileStream(path, FileMode.Create, FileAccess.Write, store))
            {
                SaveStream(data, stream, format, null);
            }
        }

        private static void SaveStream(T data, Stream stream, SerializedFormat format, Type[] extraTypes)
        {
            switch (format)
            {
                case SerializedFormat.Binary:
                    new BinaryFormatter().Serialize(stream, data);
                    break;
                case SerializedFormat.DocumentCompressed:
                    // Disposing the wrapper at the end of this block writes the gzip trailer
                    // before the caller closes the file. leaveOpen true stops that dispose from
                    // closing the file too early.
                    using (GZipStream zip = new GZipStream(stream, CompressionMode.Compress, true))
                    {
                        WriteXml(data, zip, extraTypes);
                    }
                    break;
                default:
                    WriteXml(data, stream, extraTypes);
                    break;
            }
        }

        public static string SaveToUTF8String(T data)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                WriteXml(data, stream, null);
                // The bytes are decoded with the same BOM-free UTF-8 they were written in, so the
                // string does not begin with a byte order mark character.
                return new UTF8Encoding(false).GetString(stream.ToArray());
            }
        }

        /// <summary>
        /// Writes the object as an XML string encrypted with the file key of the given file name,
        /// version and release (see SpecialText.FileKey).
        /// </summary>
        public static string SaveToSecureString(T data, string fileName, int version, int release)
        {
            return SpecialText.Encrypt(SaveToUTF8String(data), SpecialText.FileKey(fileName, version, release));
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// extraTypes names further types the serializer must know, such as derived types stored in
        /// fields declared as a base type. Null means T alone.
        /// </summary>
        private static XmlSerializer CreateSerializer(Type[] extraTypes)
        {
            return extraTypes == null ? new XmlSerializer(typeof(T)) : new XmlSerializer(typeof(T), extraTypes);
        }

        private static void WriteXml(T data, Stream stream, Type[] extraTypes)
        {
            // XmlWriterSettings leaves CloseOutput false, so disposing the writer flushes the XML
            // but leaves the target stream open for the gzip wrapper or the MemoryStream.
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = new UTF8Encoding(false);
            settings.Indent = true;
            using (XmlWriter writer = XmlWriter.Create(stream, settings))
            {
                CreateSerializer(extraTypes).Serialize(writer, data);
            }
        }

        #endregion
    }
}
