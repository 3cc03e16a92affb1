using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace OpenGSQ {

    /// <summary>
    /// Keeps extension methods of the class BinaryReader
    /// </summary>
    public static class BinaryReaderExtensions {

        /// <summary>
        /// Reads and returns a string terminated by the specified byte
        /// </summary>
        /// <param name="br">The current BinaryReader</param>
        /// <param name="charBytes">The sequences of bytes evaluated as terminator</param>
        /// <returns>The string read from the file</returns>
        public static string ReadStringEx(this BinaryReader br, byte[] charBytes) {
            // A null terminator list falls back to a single zero byte.
            if (charBytes == null) {
                charBytes = new byte[] { 0 };
            }

            List<byte> bytes = new List<byte>();
            byte b;
            // The terminator is consumed but not kept. If the stream ends before a terminator,
            // ReadByte throws EndOfStreamException.
            while ((Array.IndexOf(charBytes, b = br.ReadByte())) == -1) {
                bytes.Add(b);
            }

            // Always decoded as UTF-8, whatever encoding the reader was built with.
            return Encoding.UTF8.GetString(bytes.ToArray());
        }


        /// <summary>
        /// Reads and returns a string terminated by the specified byte
        /// </summary>
        /// <param name="br">The current BinaryReader</param>
        /// <param name="charByte">The byte evaluated as terminator</param>
        /// <returns>The string read from the file</returns>
        public static string ReadStringEx(this BinaryReader br, byte charByte = 0) {
            return ReadStringEx(br, new byte[] { charByte });
        }

        /// <summary>
        /// Tries to read a string terminated by the specified bytes
        /// </summary>
        /// <param name="br">The current BinaryReader</param>
        /// <param name="outString">The parameter that returns the string</param>
        /// <param name="charBytes">The sequences of bytes evaluated as terminator</param>
        /// <returns>True if the reading was successful, false otherwise</returns>
        public static bool TryReadStringEx(this BinaryReader br, out string outString, byte[] charBytes) {
            outString = br.ReadStringEx(charBytes);

            // An empty string counts as failure, so a lone terminator ends the key loops. That
            // terminator has still been consumed.
            return !string.IsNullOrEmpty(outString);
        }

        /// <summary>
        /// Tries to read a string terminated by the specified byte
        /// </summary>
        /// <param name="br">The current BinaryReader</param>
        /// <param name="outString">The parameter that returns the string</param>
        /// <param name="charByte">The byte evaluated as terminator</param>
        /// <returns>True if the reading was successful, false otherwise</returns>
        public static bool TryReadStringEx(this BinaryReader br, out string outString, byte charByte = 0) {
            return br.TryReadStringEx(out outString, new byte[] { charByte });
        }

    }

}
