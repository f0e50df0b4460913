/*
 * Run-length encodes 16-bit words the same way as Compress_RLE, using the same findSameData and
 * findMaxSameData split, but with a variable-length header. A count below 127 fits in one byte,
 * whose top bit marks a run. A larger count writes a marker byte of 127, or 0xFF for a run,
 * followed by the count minus 127 as a little-endian UInt16. Literal records are followed by their
 * words and run records by the single repeated word. The total byte length is stored in
 * imageCompressedSize.
 */
using System;
using System.IO;
namespace RLE_Compress
{
    /// <summary>
    /// RLE 형식으로 자료를 압축하는 클래스
    /// </summary>
    public class Compress_RLE2:ICompress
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

        public Compress_RLE2()
        {
            this.imageFormat = 3;
        }


        /// <summary>
        /// Same search as in Compress_RLE: a literal prefix, then the first run of three or more
        /// equal words; short or run-free tails become all literal.
        /// </summary>
        private RLE_SameDiffBlock findMaxSameData(UInt16[] src, int sIndex)
        {
            if (src.Length - sIndex < 4)
            {
                return new RLE_SameDiffBlock(src, src.Length, 0);
            }

            for (int i = sIndex; i < src.Length; ++i)
            {
                if (i + 2 == src.Length)
                {

                    UInt16[] dst = new UInt16[src.Length - sIndex];
                    Array.Copy(src, sIndex, dst, 0, dst.Length);
                    RLE_SameDiffBlock retVal = new RLE_SameDiffBlock(dst, dst.Length, 0);

                    dst = null;
                    return retVal;
                }

                // Three equal words in a row start a run; i is then pushed to the last matching
                // word.
                if (src[i] == src[i + 1] && src[i + 1] == src[i + 2])
                {
                    int diffMaxIndex = i;
                    i += 2;

                    while ((i < src.Length - 1) && (src[i] == src[i + 1]))
                    {
                        ++i;
                    }

                    UInt16[] dst = new UInt16[i + 1 - sIndex];
                    Array.Copy(src, sIndex, dst, 0, dst.Length);
                    RLE_SameDiffBlock retVal = new RLE_SameDiffBlock(dst, diffMaxIndex - sIndex, i + 1 - diffMaxIndex);

                    dst = null;
                    return retVal;
                }
            }
            return null;
        }

        private RLE_SameDiffBlock findSameData(UInt16[] src, int sIndex)
        {
            // (0x80 * 0x200 + 0x80) 최대크기 이상은 나눠서 처리
            int maxBlockLength = 0x80 * 0x200 + 0x7e/*정확한 값을 넣을 경우 오버플로우가 발생하므로 작게 계산함*/;

            // The cap works out to 65536 + 126 = 65662 words, which equals 127 + 0xFFFF, the
            // largest count the extended header can hold, so every count in a window fits.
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

            // With under three words, the first two are written raw with no header byte.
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
                // Advances past the consumed words, minus one for the loop increment.
                i += (int)(ssd.diffBlock.Length + ssd.sameBlock.Length) / 2 - 1;

                if (ssd.diffBlock.Length > 0)
                {
                    int tmp = (int)(ssd.diffBlock.Length / 2);

                    Byte[] tmpByte;
                    // 127 보다 작으면 
                    if (tmp < 127)
                    {
                        // Short literal record: one count byte, then the words. For example, 3
                        // words give the byte 3 followed by 6 data bytes.
                        tmpByte = new Byte[tmp * 2 + 1];
                        tmpByte[0] = (Byte)tmp;
                        ssd.diffBlock.Read(tmpByte, 1, (int)ssd.diffBlock.Length);
                        ms.Write(tmpByte, 0, tmpByte.Length);
                    }
                    else
                    {
                        // Long literal record: a marker of 127, then the count minus 127 as a
                        // UInt16. A count of exactly 127 takes this path with an extension of 0.
                        // Example: 200 words give 127, 73, 0, then 400 data bytes.
                        tmpByte = new Byte[tmp * 2 + 3];
                        tmpByte[0] = 127;
                        tmp -= 127;
                        tmpByte[1] = (Byte)tmp;
                        tmpByte[2] = (Byte)(tmp >> 8);
                        ssd.diffBlock.Read(tmpByte, 3, (int)ssd.diffBlock.Length);
                        ms.Write(tmpByte, 0, tmpByte.Length);
                    }

                    tmpByte = null;

                }
                if (ssd.sameBlock.Length > 0)
                {
                    // A run of five 7s becomes 0x85, 7, 0; the top bit of the first byte tells
                    // runs apart from literals.
                    int tmp = (int)(ssd.sameBlock.Length / 2);

                    Byte[] tmpByte;
                    if (tmp < 127)
                    {
                        tmpByte = new Byte[3];
                        tmpByte[0] = (Byte)(tmp | 0x80 );   // 동일 블럭은 최상위 비트를 set 시켜준다.
                        // Only the first word of the run is stored, as the repeated value.
                        ssd.sameBlock.Read(tmpByte, 1, 2);
                        ms.Write(tmpByte, 0, tmpByte.Length);
                    }
                    else
                    {
                        // Long run: a 0xFF marker, then the count minus 127 as a UInt16, then the
                        // value.
                        tmpByte = new Byte[5];
                        tmpByte[0] = (Byte)(127 | 0x80);   // 동일 블럭은 최상위 비트를 set 시켜준다.
                        tmp -= 127;
                        tmpByte[1] = (Byte)tmp;
                        tmpByte[2] = (Byte)(tmp >> 8);
                        ssd.sameBlock.Read(tmpByte, 3, 2);
                        ms.Write(tmpByte, 0, tmpByte.Length);
                    }
                    tmpByte = null;
                }
            }

            imageCompressedSize = (int)ms.Length;
            ms.Seek(0, SeekOrigin.Begin);
            return ms;
        }

        public Stream compress(Byte[] src)
        {
            // Little-endian byte pairs become words, and an odd last byte is ignored.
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
