/*
 * Compresses the input file three ways and prints each compressor's format, reported size and
 * stream length. It then stores the Compress_RLE stream as a one-image container beside the input,
 * decompresses that container and reports whether the result matches the input.
 */
using System;
using System.IO;
using System.Linq;
using RLE_Compress;

if (args.Length != 1)
{
    Console.WriteLine("usage: dotnet run --project example -- FILE");
    return;
}

String file = args[0];
Byte[] data = File.ReadAllBytes(file);
ICompress[] compressors = { new Compress_NONE(), new Compress_RLE(), new Compress_RLE2() };
Stream[] streams = new Stream[compressors.Length];

for (Int32 i = 0; i < compressors.Length; ++i)
{
    streams[i] = compressors[i].compress(data);
    Console.WriteLine("{0}: imageFormat {1}, imageCompressedSize {2}, stream {3} bytes",
        compressors[i].GetType().Name, compressors[i].imageFormat, compressors[i].imageCompressedSize, streams[i].Length);
}

// An image file of one image: count, one 10-byte entry (offset, imageFormat, imageCompressedSize), RLE data
using (BinaryWriter writer = new BinaryWriter(File.Create(file + ".rle")))
{
    writer.Write((UInt16)1);
    writer.Write((UInt32)0);
    writer.Write(compressors[1].imageFormat);
    writer.Write(compressors[1].imageCompressedSize);
    writer.Flush();
    streams[1].CopyTo(writer.BaseStream);
}

MemoryStream decompressed = new MemoryStream();
new Decompress_RLE().decompress(file + ".rle").CopyTo(decompressed);
// Skip(12) drops the count and entry that decompression keeps; the input is cut to whole 16-bit
// words, so a 7-byte file compares only its first 6 bytes.
Boolean same = decompressed.ToArray().Skip(12).SequenceEqual(data.Take(data.Length / 2 * 2));
Console.WriteLine("{0}.rle decompressed equals the input: {1}", file, same);
