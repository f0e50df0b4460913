/*
 * Holds one split made by the encoders. The words are turned into little-endian bytes; the first
 * sameIndex words go into diffBlock and the next sameLength words into sameBlock. Both streams are
 * rewound so callers can read them from the start. Counts are in words and doubled into bytes, so
 * each stream is twice its word count long, and a null src gives two empty streams.
 */
using System;
using System.IO;
namespace RLE_Compress
{
    /// <summary>
    /// Splits UInt16 data into a block of differing values and a block of same values
    /// </summary>
    class RLE_SameDiffBlock
    {
        public Stream sameBlock
        {
            get;
            set;
        }
        public Stream diffBlock
        {
            get;
            set;
        }

        public RLE_SameDiffBlock(UInt16[] src, int sameIndex, int sameLength)
        {
            this.sameBlock = new MemoryStream();
            this.diffBlock = new MemoryStream();

            if (src != null)
            {
                Byte[] tmpByte = new Byte[src.Length * 2];

                for (int i = 0; i < src.Length; ++i)
                {
                    tmpByte[i * 2] = (Byte)src[i];
                    tmpByte[i * 2 + 1] = (Byte)(src[i] >> 8);
                }

                if (sameIndex != 0)
                {
                    diffBlock.Write(tmpByte, 0, sameIndex * 2);
                }
                if (sameLength != 0)
                {
                    sameBlock.Write(tmpByte, sameIndex * 2, sameLength * 2);
                }
            }

            sameBlock.Seek(0, SeekOrigin.Begin);
            diffBlock.Seek(0, SeekOrigin.Begin);
        }
    }
}
