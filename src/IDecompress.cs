/*
 * Decoding contract that takes either encoded words or a file path.
 */
using System;
using System.IO;

namespace RLE_Compress
{
    public interface IDecompress
    {
        Stream decompress(UInt16[] compressData);
        Stream decompress(string filename);
    }
}
