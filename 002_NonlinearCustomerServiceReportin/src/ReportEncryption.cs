using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace Nonlinear.CustomerService.Reporting
{
    /// <summary>
    /// Stores and retrieves encrypted reports from/to streams.  The details of the reports
    /// are assumed to be serialized plain text.
    /// </summary>
    [SuppressMessage("Microsoft.Usage", "CA1821:RemoveEmptyFinalizers", Justification = "Or else the stream.flush is not called")]
    internal static class ReportEncryption
    {
        /// <summary>
        /// Indicates error report encrypted using minimal algorithm.
        /// </summary>
        private const int minimalEncryption = 2;

        /// <summary>
        /// Encrypts the data and writes it to the given stream
        /// </summary>
        /// <param name="dataToEncrypt">The data to encrypt</param>
        /// <param name="stream">The stream to write to</param>
        public static void EncryptToStream(MemoryStream dataToEncrypt, Stream stream)
        {
            // The first byte marks the format; DecryptToStream checks it to tell encrypted data
            // from plain data.
            stream.WriteByte(minimalEncryption);
            // Only the first length bytes of the backing buffer are used, since GetBuffer also
            // returns spare capacity.
            int length = (int)dataToEncrypt.Length;
            byte[] buffer = dataToEncrypt.GetBuffer();
            Encrypt(buffer, length, stream);
        }

        private static void Encrypt(byte[] buffer, int length, Stream stream)
        {
            byte[] keydata = new[] { (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00 };

            // Each byte is xored with the key, which repeats every 16 bytes; j wraps back to 0
            // after the last key byte.
            for (int i = 0, j = 0; i < length; ++i)
            {
                stream.WriteByte((byte)(buffer[i] ^ keydata[j]));
                if (++j >= keydata.Length)
                    j = 0;
            }
            stream.Flush();
        }

        /// <summary>
        /// Reverse the encryption of the data and write it to the supplied stream
        /// </summary>
        /// <param name="encryptedData">The encrypted data.</param>
        /// <param name="resultStream">The stream to write to</param>
        public static void DecryptToStream(byte[] encryptedData, Stream resultStream)
        {
            // if error report
            if (encryptedData.Length > 0)
            {
                // Xor is its own inverse, so Encrypt reverses the encryption once the marker byte
                // is stripped. Data without the marker is copied through unchanged, and an empty
                // array writes nothing.
                if (encryptedData[0] == minimalEncryption)
                {
                    var result = new byte[encryptedData.Length - 1];
                    System.Array.Copy(encryptedData, 1, result, 0, result.Length);

                    Encrypt(result, result.Length, resultStream);
                }
                else
                    resultStream.Write(encryptedData, 0, encryptedData.Length);
            }
        }
    }
}
