/*
 * Scrambles and restores bitmap pixels with a seeded permutation, and checks a stored registration
 * against a hash of the user mailbox. randomSwap copies the pixels out and builds a permutation of
 * pixel indices from the seed through getRandomSequence and xkRandom. It then gathers whole
 * pixels, or bit fields for sub-byte formats, as ret[k] = src[perm[k]], and rebuilds a bitmap with
 * the same format, palette and size. randomSwapReverseTif rebuilds the same permutation from the
 * same seed and scatters ret[perm[k]] = src[k], which undoes the forward pass.
 * checkVerificationCode reads the user settings and may write them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using System.Windows.Media;

namespace ImageEncrypt
{
    class Glb
    {
        /// <summary>
        /// Starts from 0..count-1 and swaps each position with an index drawn from the whole list.
        /// Every step is a swap, so the result is a permutation, and the same seed and count always
        /// give the same one; the reverse pass depends on that.
        /// </summary>
        public static List<int> getRandomSequence(ulong seed,int count)
        {
            List<int> lst = new List<int>();

            for (int i = 0; i < count; ++i)
            {
                lst.Add(i);
            }

            xkRandom rd = new xkRandom(seed);
            for (int i = 0; i < lst.Count; ++i)
            {
                int iSwap = rd.Next(lst.Count);
                int iTemp = lst[i];
                lst[i] = lst[iSwap];
                lst[iSwap] = iTemp;
            }

            return lst;

        }

        public class xkRandom
        {
            /// <summary>
            /// Generator state; after the first call it is always below m.
            /// </summary>
            ulong randSeed;

            public xkRandom(ulong seed = 0)
            {
                this.randSeed = seed;
            }

            public xkRandom(int seed = 0)
            {
                this.randSeed = (ulong)seed;
            }

            /// <summary>
            /// Returns the state modulo maxValue, so 0 to maxValue-1; a maxValue of 0 would divide
            /// by zero, but getRandomSequence only calls this for a non-empty list.
            /// </summary>
            public int Next(int maxValue = int.MaxValue)
            {
                return (int)this.rand((ulong)maxValue, 0);
            }

            ulong rand(ulong maxValue = ulong.MaxValue, ulong minValue = 0)
            {
                ulong a = 1121899819;
                ulong c = 1559595546;
                ulong m = 2147483647;
                // Linear congruential step. For a seed at or above m, the first product can wrap
                // modulo 2^64 under unchecked ulong arithmetic; after that the state is below m,
                // so state * a fits in 64 bits.
                this.randSeed = (this.randSeed * a + c) % m;
                ulong range = maxValue - minValue;
                return (this.randSeed) % range + minValue;
            }
        }

        /// <summary>
        /// Orders by sortValue alone; equal values compare as 0 and index plays no part.
        /// </summary>
        public class clsSequence : IComparable<clsSequence>
        {
            public int index;
            public double sortValue;

            public clsSequence(int index, double sortValue)
            {
                this.index = index;
                this.sortValue = sortValue;
            }

            public int CompareTo(clsSequence other)
            {
                if (this.sortValue < other.sortValue)
                    return -1;
                return this.sortValue > other.sortValue ? 1 : 0;
            }
        }

        public static BitmapSource randomSwap(BitmapSource bmp, ulong seed)
        {
            // Bytes per row, rounded up: 24 bpp at width 5 gives (120+7)/8 = 15, and 1 bpp at
            // width 10 gives (10+7)/8 = 2.
            int stride = ((bmp.Format.BitsPerPixel) * bmp.PixelWidth + 7) / 8;
            byte[] pixels = new byte[bmp.PixelHeight * stride];
            bmp.CopyPixels(pixels, stride, 0);

            // One entry per pixel rather than per byte, so the permutation moves whole pixels.
            List<int> lst = getRandomSequence(seed, bmp.PixelWidth * bmp.PixelHeight);
            pixels = randomSwap(pixels, lst,bmp.Format.BitsPerPixel, bmp.PixelWidth);

            // Format, palette and stride match the source, so the new bitmap reads the buffer with
            // the same layout.
            bmp = CreateBmp(pixels, bmp.Format, bmp.Palette, bmp.PixelWidth, bmp.PixelHeight, stride);

            return bmp;         
        }

        public static byte[] randomSwap(byte[] bs, List<int> lstIndex,int bitsPerPixel,int pixelWidth)
        {
            // For 8 bpp or more, rows are assumed to have no padding (stride = width * step), so
            // bs.Length / step is the pixel count and i / step is a pixel index.
            int step = bitsPerPixel / 8;

            byte[] ret = new byte[bs.Length];

            // 1, 2 and 4 bit pixels share a byte: move them bit by bit
            if (step == 0)
            {
                for (int k = 0; k < lstIndex.Count; ++k)
                    copyPixelBits(bs, lstIndex[k], ret, k, bitsPerPixel, pixelWidth);
                return ret;
            }

            int i = 0;
            while (i<bs.Length)
            {
                // Destination pixel i/step takes source pixel n; for example, with step 4 and
                // lstIndex[2] = 7, bytes 8..11 of ret get bytes 28..31 of bs.
                int n = lstIndex[i / step];
                for (int j=0;j<step;++j)
                {
                    ret[i + j] = bs[n * step + j];
                }

                i = i + step;
            }

            return ret;
        }

        /// <summary>
        /// Must get the same seed as the randomSwap call that scrambled the image, or a different
        /// permutation is undone.
        /// </summary>
        public static BitmapSource randomSwapReverseTif(BitmapSource bmp, ulong password)
        {
            int stride = ((bmp.Format.BitsPerPixel) * bmp.PixelWidth + 7) / 8;
            byte[] pixels = new byte[bmp.PixelHeight * stride];
            bmp.CopyPixels(pixels, stride, 0);

            List<int> lst = getRandomSequence(password, bmp.PixelWidth * bmp.PixelHeight);
            pixels = randomSwapReverse(pixels, lst,bmp.Format.BitsPerPixel, bmp.PixelWidth);
            bmp = CreateBmp(pixels, bmp.Format, bmp.Palette, bmp.PixelWidth, bmp.PixelHeight, stride);

            return bmp;
        }

        static byte[] randomSwapReverse(byte[] bs,List<int> lstIndex,int bitsPerPixel,int pixelWidth)
        {
            int step = bitsPerPixel / 8;

            byte[] ret = new byte[bs.Length];

            if (step == 0)
            {
                for (int k = 0; k < lstIndex.Count; ++k)
                    copyPixelBits(bs, k, ret, lstIndex[k], bitsPerPixel, pixelWidth);
                return ret;
            }

            int i = 0;
            while (i < bs.Length)
            {
                int n = lstIndex[i / step];
                for (int j = 0; j < step; ++j)
                {
                    // Scatter: source pixel i/step goes to pixel n, the inverse of the gather in
                    // randomSwap.
                    ret[n * step + j] = bs[i + j];
                }

                i = i + step;
            }

            return ret;
        }

        // Copies pixel srcIndex of src to pixel dstIndex of dst.
        // Each row is padded to whole bytes, and the first pixel of a byte is in its highest bits.
        static void copyPixelBits(byte[] src, int srcIndex, byte[] dst, int dstIndex, int bitsPerPixel, int pixelWidth)
        {
            int stride = (bitsPerPixel * pixelWidth + 7) / 8;
            // Bit offset is row * stride * 8 + column * bitsPerPixel. At 4 bpp and width 3, stride
            // is 2 and pixel 4 (row 1, column 1) starts at bit 20: byte 2, shift 8-4-4 = 0, mask
            // 15, which picks its low nibble.
            int srcBit = srcIndex / pixelWidth * stride * 8 + srcIndex % pixelWidth * bitsPerPixel;
            int dstBit = dstIndex / pixelWidth * stride * 8 + dstIndex % pixelWidth * bitsPerPixel;
            int value = (src[srcBit / 8] >> (8 - bitsPerPixel - srcBit % 8)) & ((1 << bitsPerPixel) - 1);
            // Writes with OR, so dst must start zeroed and each destination pixel must be written
            // once; the new arrays and the permutation provide both.
            dst[dstBit / 8] |= (byte)(value << (8 - bitsPerPixel - dstBit % 8));
        }

        static BitmapSource CreateBmp(byte[] data, PixelFormat format, BitmapPalette palette, int pixelWidth,int pixelHeight,int stride)
        {
            return BitmapSource.Create(pixelWidth, pixelHeight, 0, 0, format, palette, data, stride);
        }

        public static bool checkVerificationCode()
        {
            string TAG = "VERIFICATION_TAG_PLACEHOLDER";

            string user = Properties.Settings.Default.userMailbox;
            int encryptionCode = Properties.Settings.Default.registrationCode;
            string verificationCode = Properties.Settings.Default.verificationCode;

            // registrationCode defaults to -1. On that first run a code from 100000 to 999998 is
            // picked (Next's upper bound is exclusive), saved, and reported as unregistered.
            if (encryptionCode < 0)
            {
                Random rand = new System.Random();
                int iRegCode = rand.Next(100000, 999999);

                Properties.Settings.Default.registrationCode = iRegCode;
                Properties.Settings.Default.Save();

                return false;
            }

            if (user.Length == 0 || verificationCode.Length == 0)
                return false;

            // The 128-character hex hash allows offsets 0..111 for a 16-character slice; for
            // example, code 123456 gives offset 123456 % 112 = 32 and takes characters 32..47.
            string key = HashHlp.HashHlp.GetHashString( TAG + user.Trim());
            int i = encryptionCode;
            int offset = i % (key.Length - 16);
            string strKey = key.Substring(offset, 16);
                        
            // The stored verification code is unscrambled with the registration code as the seed,
            // and it must equal that slice exactly, uppercase hex included, so it must be 16
            // characters long.
            var tem = RandomSequence.RandomSequence.randomSwapReverse(verificationCode, i);

            
            if (strKey == tem)
                return true;

            return false;
        }

        public static bool isFreeVersion = true;
        public static bool isMarketVersion = false;


    }
}
