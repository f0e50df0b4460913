/*
 * Contract for the encoders: each turns words or byte pairs into a stream and records its output
 * size and a format code.
 */
using System;
using System.IO;

namespace RLE_Compress
{
    public interface ICompress
    {
        Int32 imageCompressedSize
        {
            get;
            set;
        }
        UInt16 imageFormat
        {
            get;
            set;
        }
        Stream compress(UInt16[] src);
        Stream compress(Byte[] src);
    }
}
