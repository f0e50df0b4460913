/*
 * Encodes 16-bit words with a run-length scheme whose records each start with a 16-bit
 * little-endian header. When the header's high bit is clear, that many literal words follow. When
 * it is set, the next word repeats that many times. At each input position, compress asks
 * findSameData for a window of at most 0x7fff words. findMaxSameData then splits that window into
 * a literal prefix and a run, and returns the split as two byte streams in RLE_SameDiffBlock. Each
 * split is written as up to two records, and the output length is stored in imageCompressedSize.
 */
using System;
using System.IO;
namespace RLE_Compress
{
    /// <summary>
    /// RLE 형식으로 자료를 압축하는 클래스
    /// </summary>
    public class Compress_RLE:ICompress
    {
        private Int32 imageCompressedSize_;
        public Int32 imageCompressedSize
        {
            get
            {
                return imageCompressedSize_;
            }
            set
            {
                imageCompressedSize_ = value;
            }
        }
        private UInt16 imageFormat_;
        public UInt16 imageFormat
        {
            get
            {
                return imageFormat_;
            }
            set
            {
                imageFormat_ = value;
            }
        }

        public Compress_RLE()
        {
            // Format code 3 is what callers read from imageFormat; Compress_RLE2 reports the same
            // code.
            this.imageFormat = 3;
        }


        /// <summary>
        /// Returns the literal prefix and the first run found from sIndex, where a run needs at
        /// least three equal consecutive words. Example: [5,6,7,7,7,7,8] finds 7,7,7 at index 2,
        /// extends the run through index 5, and returns 2 literal words and a run of 4; the
        /// trailing 8 is left for the next call.
        /// </summary>
        private RLE_SameDiffBlock findMaxSameData(UInt16[] src, int sIndex)
        {
            // With fewer than four words left, no run is searched for and all of src becomes
            // literal; callers pass sIndex 0, so that is the whole window.
            if (src.Length - sIndex < 4)
            {
                return new RLE_SameDiffBlock(src, src.Length, 0);
            }

            for (int i = sIndex; i < src.Length; ++i)
            {
                // Two words from the end no three-word run can start any more, so everything from
                // sIndex is literal.
                if (i + 2 == src.Length)
                {

                    UInt16[] dst = new UInt16[src.Length - sIndex];
                    Array.Copy(src, sIndex, dst, 0, dst.Length);
                    RLE_SameDiffBlock retVal = new RLE_SameDiffBlock(dst, dst.Length, 0);

                    dst = null;
                    return retVal;
                }

                if (src[i] == src[i + 1] && src[i + 1] == src[i + 2])
                {
                    int diffMaxIndex = i;
                    i += 2;

                    // Extends the run while the next word matches, so i ends on the last equal
                    // word.
                    while ((i < src.Length - 1) && (src[i] == src[i + 1]))
                    {
                        ++i;
                    }

                    UInt16[] dst = new UInt16[i + 1 - sIndex];
                    Array.Copy(src, sIndex, dst, 0, dst.Length);
                    // The literal length runs from sIndex to the run start, and the run length
                    // from the run start through i.
                    RLE_SameDiffBlock retVal = new RLE_SameDiffBlock(dst, diffMaxIndex - sIndex, i + 1 - diffMaxIndex);

                    dst = null;
                    return retVal;
                }
            }
            return null;
        }

        private RLE_SameDiffBlock findSameData(UInt16[] src, int sIndex)
        {
            // Capping the window at 0x7fff words keeps every literal or run count within the 15
            // bits below the run flag.
            int maxBlockLength = 0x7fff;

            if (src.Length - sIndex > maxBlockLength)
            {
                UInt16[] tmp = new UInt16[maxBlockLength];
                Array.Copy(src, sIndex, tmp, 0, tmp.Length);
                RLE_SameDiffBlock retVal = this.findMaxSameData(tmp, 0);

                tmp = null;
                return retVal;
            }
            else
            {
                UInt16[] tmp = new UInt16[src.Length - sIndex];
                Array.Copy(src, sIndex, tmp, 0, tmp.Length);
                RLE_SameDiffBlock retVal = this.findMaxSameData(tmp, 0);
                tmp = null;

                return retVal;
            }

        }
        
        public Stream compress(UInt16[] src)
        {
            MemoryStream ms = new MemoryStream();

            // Inputs shorter than three words are written as two raw little-endian words with no
            // record header.
            if (src.Length < 3)
            {
                Byte[] tmpByte = new Byte[4];

                tmpByte[0] = (Byte)src[0];
                tmpByte[1] = (Byte)(src[0] >> 8);
                tmpByte[2] = (Byte)src[1];
                tmpByte[3] = (Byte)(src[1] >> 8);

                ms.Write(tmpByte, 0, tmpByte.Length);
                imageCompressedSize = (int)ms.Length;
                ms.Seek(0, SeekOrigin.Begin);

                tmpByte = null;
                return ms;
            }

            for (int i = 0; i < src.Length; ++i)
            {
                RLE_SameDiffBlock ssd = findSameData(src, i);
                // Skips the words this block consumed, minus one because the loop's own increment
                // supplies the last.
                i += (int)(ssd.diffBlock.Length + ssd.sameBlock.Length) / 2 - 1;

                if (ssd.diffBlock.Length > 0)
                {
                    // Literal record: the word count with the high bit clear, followed by the
                    // literal bytes as they are.
                    UInt16 tmp = (UInt16)(ssd.diffBlock.Length / 2);
                    Byte[] tmpByte = new Byte[ssd.diffBlock.Length + 2];
                    tmpByte[0] = (Byte)tmp;
                    tmpByte[1] = (Byte)(tmp >> 8);
                    ssd.diffBlock.Read(tmpByte, 2, (int)ssd.diffBlock.Length);
                    ms.Write(tmpByte, 0, tmpByte.Length);
                    tmpByte = null;

                }
                if (ssd.sameBlock.Length > 0)
                {
                    UInt16 tmp = (UInt16)(ssd.sameBlock.Length / 2);
                    Byte[] tmpByte = new Byte[4];
                    // Run record: the count with 0x8000 set, followed by only the first two bytes
                    // of sameBlock, which hold the repeated value. For the example above the
                    // output words are 0x0002,5,6, 0x8004,7, 0x0001,8.
                    tmp = (UInt16)(tmp | 0x8000);
                    tmpByte[0] = (Byte)tmp;
                    tmpByte[1] = (Byte)(tmp >> 8);
                    ssd.sameBlock.Read(tmpByte, 2, 2);
                    ms.Write(tmpByte, 0, tmpByte.Length);
                    tmpByte = null;
                }
            }

            imageCompressedSize = (int)ms.Length;
            ms.Seek(0, SeekOrigin.Begin);
            return ms;
        }

        public Stream compress(Byte[] src)
        {
            // Pairs bytes into little-endian words; integer division drops an odd final byte.
            UInt16[] tmpUInt16 = new UInt16[src.Length / 2];

            for (int i = 0; i < tmpUInt16.Length; ++i)
            {
                tmpUInt16[i] = (UInt16)(src[i * 2] | src[i * 2 + 1] << 8);
            }

            Stream retVal = this.compress(tmpUInt16);

            tmpUInt16 = null;

            return retVal;

        }
    }
}
