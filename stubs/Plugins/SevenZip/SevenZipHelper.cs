// Stand-in for the LZMA SDK's SevenZip.Compression.LZMA.SevenZipHelper: hands on to SharpCompress's LZMA stream.
using System;
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace SevenZip.Compression.LZMA
{
    public static class SevenZipHelper
    {
        /// <summary>The SDK helper's layout: the 5 coder property bytes, the input length (8 bytes, little-endian), then the LZMA data.</summary>
        public static byte[] Compress(byte[] inputBytes)
        {
            using (MemoryStream output = new MemoryStream())
            {
                byte[] lzmaData;
                byte[] properties;
                using (MemoryStream lzmaOutput = new MemoryStream())
                {
                    using (LzmaStream encoder = new LzmaStream(new LzmaEncoderProperties(false), false, lzmaOutput))
                    {
                        properties = encoder.Properties;
                        encoder.Write(inputBytes, 0, inputBytes.Length);
                    }
                    lzmaData = lzmaOutput.ToArray();
                }
                output.Write(properties, 0, properties.Length);
                output.Write(BitConverter.GetBytes(ToLittleEndian((long)inputBytes.Length)), 0, 8);
                output.Write(lzmaData, 0, lzmaData.Length);
                return output.ToArray();
            }
        }

        public static byte[] Decompress(byte[] inputBytes)
        {
            byte[] properties = new byte[5];
            Array.Copy(inputBytes, 0, properties, 0, 5);
            long outSize = ToLittleEndian(BitConverter.ToInt64(inputBytes, 5));
            int dataOffset = 5 + 8;
            byte[] output = new byte[outSize];
            using (MemoryStream input = new MemoryStream(inputBytes, dataOffset, inputBytes.Length - dataOffset))
            using (LzmaStream decoder = new LzmaStream(properties, input, input.Length, outSize))
            {
                int total = 0;
                while (total < output.Length)
                {
                    int read = decoder.Read(output, total, output.Length - total);
                    if (read <= 0)
                    {
                        throw new InvalidDataException("LZMA data ended before its stated length");
                    }
                    total += read;
                }
            }
            return output;
        }

        private static long ToLittleEndian(long value)
        {
            return BitConverter.IsLittleEndian ? value : System.Buffers.Binary.BinaryPrimitives.ReverseEndianness(value);
        }
    }
}
