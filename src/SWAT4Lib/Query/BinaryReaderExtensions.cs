using System.IO;

namespace SWAT4Lib.Query {
  /// <summary>
  /// Reads that the query parsers need beside those of BinaryReader.
  /// </summary>
  public static class BinaryReaderExtensions {
    /// <summary>
    /// Reads exactly count bytes, or throws EndOfStreamException when the stream ends first.
    /// </summary>
    public static byte[] ReadBytesExact(this BinaryReader reader, int count) {
      byte[] data = reader.ReadBytes(count);
      if (data.Length != count) {
        throw new EndOfStreamException();
      }

      return data;
    }

    /// <summary>
    /// Reads the rest of the stream.
    /// </summary>
    public static byte[] ReadAllBytes(this BinaryReader reader) {
      return reader.ReadBytes((int) (reader.BaseStream.Length - reader.BaseStream.Position));
    }
  }
}
