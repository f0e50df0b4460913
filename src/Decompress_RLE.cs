/*
 * Decodes the word format written by Compress_RLE, where each header word holds a 15-bit count and
 * a run flag. It can also unpack a file that starts with an image table. For a file, it reads the
 * table size, copies the table unchanged, and decodes everything after it as one word stream
 * through decompress(UInt16[]). The result is the table followed by the decoded bytes, positioned
 * at 0.
 */
using System;
using System.IO;
namespace RLE_Compress
{
    /// <summary>
    /// RLE 자료의 압축을 푸는 클래스
    /// </summary>
    public class Decompress_RLE:IDecompress
    {
        /// <summary>
        /// 압축된 자료를 풀어 Stream형으로 반환
        /// </summary>
        /// <param name="compressData">압축된 자료가 들어있는 Array</param>
        /// <returns>Stream 형식</returns>
        public Stream decompress(UInt16[] compressData)
        {
            MemoryStream ms = new MemoryStream();
            int idx = 0;

            while (idx < compressData.Length)
            {
                // The low 15 bits give the count in words, and the high bit chooses run or
                // literal. For example, 0x8004 followed by 7 yields four copies of 7.
                UInt16 value = (UInt16)(compressData[idx] & 0x7fff);
                Byte[] decompData = new Byte[value * 2];

                if ((compressData[idx] & 0x8000) == 0x8000)
                {
                    for (int i = 0; i < value; ++i)
                    {
                        decompData[i * 2] = (Byte)compressData[idx + 1];
                        decompData[i * 2 + 1] = (Byte)(compressData[idx + 1] >> 8);
                    }

                    // A run record always spans two words: the header and the value.
                    idx += 2;
                }
                else
                {
                    for (int i = 0; i < value; ++i)
                    {
                        decompData[i * 2] = (Byte)compressData[idx + 1 + i];
                        decompData[i * 2 + 1] = (Byte)(compressData[idx + 1 + i] >> 8);
                    }

                    // A literal record spans the header plus value words.
                    idx = idx + 1 + value;
                }

                ms.Write(decompData, 0, decompData.Length);
            }


            ms.Seek(0, SeekOrigin.Begin);

            return ms;
        }


        public Stream decompress(string filename)
        {
            FileStream fs = File.Open(filename, FileMode.Open);

            Byte[] fileData = new Byte[fs.Length];

            fs.Read(fileData, 0, fileData.Length);
            fs.Close();

            MemoryStream msNoCompress = new MemoryStream();

            UInt16 nImgCount = BitConverter.ToUInt16(fileData, 0);
            UInt32[] imageBegin = new UInt32[nImgCount];
            // The table is a UInt16 count followed by 10 bytes per entry, and each entry begins
            // with a UInt32 that is read into imageBegin.
            Byte[] header = new Byte[2 + nImgCount * 10];
            Array.Copy(fileData, header, header.Length);


            for (int i = 0; i < nImgCount; ++i)
            {
                imageBegin[i] = BitConverter.ToUInt32(fileData, 2 + i * 10);
            }


            msNoCompress.Write(fileData, 0, header.Length);

            UInt16[] origUInt16;
            // The bytes after the table are paired into little-endian words, and an odd final byte
            // is dropped.
            origUInt16 = new UInt16[(fileData.Length - 2 - nImgCount * 10) / 2];

            for (int i = 0; i < origUInt16.Length; ++i)
            {
                origUInt16[i] = (UInt16)(fileData[2 + nImgCount * 10 + i * 2] | fileData[2 + nImgCount * 10 + i * 2 + 1] << 8);
            }

            Stream s = this.decompress(origUInt16);


            Byte[] b = new Byte[s.Length];
            s.Read(b, 0, (int)s.Length);

            msNoCompress.Write(b, 0, b.Length);
            msNoCompress.Seek(0, SeekOrigin.Begin);

            msNoCompress.Write(header, 0, header.Length);
            msNoCompress.Seek(0, SeekOrigin.Begin);

            return msNoCompress;
        }


    }
}
