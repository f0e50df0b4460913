using System;
using System.IO;
namespace RLE_Compress
{
    /// <summary>
    /// 압축하지 않고 자료를 Stream으로 변환하는 클래스
    /// </summary>
    public class Compress_NONE:ICompress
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

        public Compress_NONE()
        {
            // Format code 1 marks output stored without compression; the RLE encoders use 3.
            this.imageFormat = 1;
        }

        /// <summary>
        /// UInt16 자료를 바이트형으로 변환하여 Stream으로 반환하는 함수
        /// </summary>
        /// <param name="src">원본 자료가 들어있는 UInt16[]</param>
        /// <returns>자료가 담긴 Stream</returns>
        public Stream compress(UInt16[] src)
        {
            // Each UInt16 becomes two bytes with the low byte first, so 0x1234 is written as 0x34,
            // 0x12.
            Byte[] tmpByte = new Byte[src.Length * 2];

            for (int i = 0; i < src.Length; ++i)
            {
                tmpByte[i * 2] = (Byte)src[i];
                tmpByte[i * 2 + 1] = (Byte)(src[i] >> 8);
            }

            return this.compress(tmpByte);
        }

        /// <summary>
        /// 바이트 어레이를 Stream형식으로 변환
        /// </summary>
        /// <param name="src">원본 자료가 들어있는 Byte[]</param>
        /// <returns>자료가 담긴 Stream</returns>
        public Stream compress(Byte[] src)
        {
            MemoryStream ms = new MemoryStream();

            ms.Write(src, 0, src.Length);
            // With no compression, the recorded size is always src.Length bytes.
            imageCompressedSize = (int)ms.Length;

            // The stream is rewound so the caller reads from the first byte.
            ms.Seek(0, SeekOrigin.Begin);

            return ms;
        }

    }
}
