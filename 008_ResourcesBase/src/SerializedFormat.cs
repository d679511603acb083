/*
 * Numbers the serialization formats 0, 1 and 2; because the aliases share those values, they
 * compare equal to their targets, and Enum.ToString may print any name sharing a value.
 */
namespace ResourcesBase
{
	/// <summary>
	/// Various formats used to serialize valroNia data.
	/// </summary>
	public enum SerializedFormat
	{
		/// <summary>
		/// Standard binary serialization format.
		/// </summary>
		Binary = 0,

		/// <summary>
		/// XML document format.
		/// </summary>
		Document = 1,

		/// <summary>
		/// Compressed (underlying format is same as Document but compressed)
		/// </summary>
		DocumentCompressed = 2,

		/// <summary>
		/// Other names callers use: Xml and XML for Document, Compressed for DocumentCompressed.
		/// </summary>
		Xml = Document,
		XML = Document,
		Compressed = DocumentCompressed

	}
}
