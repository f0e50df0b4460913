/*
 * xUnit tests that check the exact byte streams Compress_NONE, Compress_RLE and Compress_RLE2
 * produce, along with the size and format they report. They also check that Decompress_RLE
 * restores data from a word array or from a container file. The helpers convert between streams,
 * byte arrays and 16-bit words in BitConverter's machine byte order.
 */
using System;
using System.IO;
using System.Linq;
using RLE_Compress;
using Xunit;

namespace RLE_Compress.Tests
{
    public class CompressTests
    {
        private static Byte[] read(Stream stream)
        {
            MemoryStream ms = new MemoryStream();
            stream.CopyTo(ms);
            return ms.ToArray();
        }

        private static Byte[] bytes(params UInt16[] words)
        {
            return words.SelectMany(w => BitConverter.GetBytes(w)).ToArray();
        }

        /// <summary>
        /// Only src.Length / 2 words are read, so an odd trailing byte is dropped.
        /// </summary>
        private static UInt16[] words(Byte[] src)
        {
            return Enumerable.Range(0, src.Length / 2).Select(i => BitConverter.ToUInt16(src, i * 2)).ToArray();
        }

        [Fact]
        public void compressRleWritesDiffAndSameBlocks()
        {
            UInt16[] src = { 1, 2, 3, 7, 7, 7, 7, 9, 9 };
            ICompress compressor = new Compress_RLE();

            Byte[] stream = read(compressor.compress(src));

            // The expected stream holds a count of 3 and then 1, 2, 3; the four 7s as 0x8004 (bit
            // 15 set, count 4) and then 7; and the final pair of 9s as a plain block of 2. The
            // last assert checks that the byte-array overload gives the same stream.
            Assert.Equal(bytes(3, 1, 2, 3, 0x8004, 7, 2, 9, 9), stream);
            Assert.Equal(stream.Length, compressor.imageCompressedSize);
            Assert.Equal(stream, read(compressor.compress(bytes(src))));
        }

        [Fact]
        public void compressNoneStoresDataAsItIs()
        {
            ICompress compressor = new Compress_NONE();

            Byte[] stream = read(compressor.compress(new UInt16[] { 1, 0x0203, 0xfffe }));

            Assert.Equal(new Byte[] { 1, 0, 3, 2, 0xfe, 0xff }, stream);
            Assert.Equal(stream.Length, compressor.imageCompressedSize);
            Assert.Equal(1, compressor.imageFormat);
        }

        [Fact]
        public void compressFewerThanThreeValuesReadsFromStart()
        {
            foreach (ICompress compressor in new ICompress[] { new Compress_RLE(), new Compress_RLE2() })
            {
                // Two values come out as the raw words with no block header, in either format.
                Assert.Equal(new Byte[] { 5, 0, 6, 0 }, read(compressor.compress(new UInt16[] { 5, 6 })));
            }
        }

        [Fact]
        public void compressRle2WritesShortAndLongHeaders()
        {
            ICompress compressor = new Compress_RLE2();
            UInt16[] differing = Enumerable.Range(0, 200).Select(v => (UInt16)v).ToArray();

            Assert.Equal(new Byte[] { 3, 1, 0, 2, 0, 3, 0, 0x84, 7, 0, 2, 9, 0, 9, 0 },
                read(compressor.compress(new UInt16[] { 1, 2, 3, 7, 7, 7, 7, 9, 9 })));
            // For 200 values the expected header is 0x7f and then the word 0x49, and 127 + 73 =
            // 200. For 300 nines, 0xff without bit 7 is 127, and 127 + 0xad (173) = 300.
            Assert.Equal(new Byte[] { 0x7f, 0x49, 0 }.Concat(bytes(differing)), read(compressor.compress(differing)));
            Assert.Equal(new Byte[] { 0xff, 0xad, 0, 9, 0 }, read(compressor.compress(Enumerable.Repeat((UInt16)9, 300).ToArray())));
        }

        [Fact]
        public void decompressRleGivesBackDataPastTheWindow()
        {
            // differing values up to just before 0x7fff, then a run that crosses it
            UInt16[] src = Enumerable.Range(0, 0x7ff0).Concat(Enumerable.Repeat(7, 300)).Concat(Enumerable.Range(1, 5))
                .Select(v => (UInt16)v).ToArray();

            Byte[] compressed = read(new Compress_RLE().compress(src));

            // The compressed bytes are regrouped into words, so this tests the word-array overload
            // of decompress.
            Assert.Equal(bytes(src), read(new Decompress_RLE().decompress(words(compressed))));
        }

        [Fact]
        public void decompressFileKeepsHeaderAndDecompressesEveryImage()
        {
            UInt16[] first = { 1, 2, 3, 7, 7, 7, 7, 9, 9 };
            UInt16[] second = { 4, 4, 4, 4, 5, 6, 8 };
            ICompress compressor = new Compress_RLE();
            String file = Path.GetTempFileName();
            using (BinaryWriter writer = new BinaryWriter(File.Create(file)))
            {
                Byte[] firstStream = read(compressor.compress(first));
                Byte[] secondStream = read(compressor.compress(second));
                // The second entry's offset is the first stream's length, so offsets count from
                // the start of the image data that follows the header.
                writer.Write((UInt16)2);
                writer.Write((UInt32)0);
                writer.Write(compressor.imageFormat);
                writer.Write(firstStream.Length);
                writer.Write((UInt32)firstStream.Length);
                writer.Write(compressor.imageFormat);
                writer.Write(secondStream.Length);
                writer.Write(firstStream);
                writer.Write(secondStream);
            }

            // The file is read after the writer is disposed, so every byte is on disk. 2 + 2 * 10
            // is the count plus two 10-byte entries.
            Byte[] header = File.ReadAllBytes(file).Take(2 + 2 * 10).ToArray();
            Byte[] result = read(new Decompress_RLE().decompress(file));
            File.Delete(file);

            Assert.Equal(header, result.Take(2 + 2 * 10).ToArray());
            Assert.Equal(bytes(first.Concat(second).ToArray()), result.Skip(2 + 2 * 10).ToArray());
        }
    }
}
