/*
 * Applies a seeded permutation to byte arrays, char arrays and strings. getRandomSequence turns a
 * seed into a permutation of 0..count-1 using xkRandom. randomSwap gathers ret[i] = src[perm[i]],
 * and randomSwapReverse scatters ret[perm[i]] = src[i], so reversing with the same seed and length
 * restores the input. The string overloads convert to char arrays and go through the char
 * overloads.
 */
using System;
using System.Collections.Generic;

namespace RandomSequence
{
    class RandomSequence
    {
        //https://stackoverflow.com/questions/6648512/get-a-random-point-on-a-circle-circumference
        //Is best way to generate random points on a circle.
        //But it will generat some point near by other points.
        //This Method Algorithm is:
        //* Stert with a list like [0,1,2,3]
        //* The generate a randam sequence.Like [1234,299,34,2] (Total 4 numbers)
        //* And swap by this sequence,the count number 1234 -> 0
        //  Then the list be come [1,0,2,3]   (First number is 1)
        //* And sawp secstance is 299 -> 1
        //  Then the list be [1,2,0,3]        (Second number is 2)
        //* ans so on
        public static List<int> getRandomSequence(int seed,int count)
        {
            List<int> lst = new List<int>();

            for (int i=0;i<count;++i)
            {
                lst.Add(i);
            }

            xkRandom rd = new xkRandom(seed);
            for (int i=0;i<lst.Count;++i)
            {
                // Draws from the whole list rather than a shrinking range; each step is still a
                // swap, so the list stays a permutation of 0..count-1.
                int iSwap = rd.Next(lst.Count);
                int iTemp = lst[i];
                lst[i] = lst[iSwap];
                lst[iSwap] = iTemp;
            }

            return lst;

        }

        public static byte[] randomSwap(byte[] bs,int seed)
        {
            // The permutation length equals the array length, so each index is used exactly once;
            // an empty array gives an empty result.
            List<int> lstIndex = getRandomSequence(seed, bs.Length);

            byte[] ret = new byte[bs.Length];
            for (int i=0;i<bs.Length;++i)
            {
                // Gather: position i takes element lstIndex[i]. With lstIndex [2,0,1], "abc"
                // becomes "cab".
                ret[i] = bs[lstIndex[i]];
            }

            return ret;

        }

        public static byte[] randomSwapReverse(byte[] bs, int seed)
        {
            List<int> lstIndex = getRandomSequence(seed, bs.Length);

            byte[] ret = new byte[bs.Length];
            for (int i = 0; i < bs.Length; ++i)
            {
                // Scattering with the same permutation undoes the gather: with [2,0,1], "cab" puts
                // c at 2, a at 0 and b at 1, giving back "abc".
                ret[lstIndex[i]] = bs[i];
            }

            return ret;
        }

        public static char[] randomSwap(char[] bs, int seed)
        {
            List<int> lstIndex = getRandomSequence(seed, bs.Length);

            char[] ret = new char[bs.Length];
            for (int i = 0; i < bs.Length; ++i)
            {
                ret[i] = bs[lstIndex[i]];
            }

            return ret;
        }

        public static char[] randomSwapReverse(char[] bs, int seed)
        {
            List<int> lstIndex = getRandomSequence(seed, bs.Length);

            char[] ret = new char[bs.Length];
            for (int i = 0; i < bs.Length; ++i)
            {
                ret[lstIndex[i]] = bs[i];
            }

            return ret;
        }

        public static string randomSwap(string str,int seed)
        {
            char[] bs = str.ToCharArray();

            List<int> lstIndex = getRandomSequence(seed, bs.Length);

            // The seed and length together fix the permutation, so reversing needs the same seed
            // and a string of the same length.
            return new string(randomSwap(bs,seed));
        }

        public static string randomSwapReverse(string str, int seed)
        {
            char[] bs = str.ToCharArray();

            List<int> lstIndex = getRandomSequence(seed, bs.Length);

            return new string(randomSwapReverse(bs, seed));
        }


        public class xkRandom
        {
            ulong randSeed;

            public xkRandom(ulong seed = 0)
            {
                this.randSeed = seed;
            }

            public xkRandom(int seed = 0)
            {
                // A negative int seed converts to a large ulong, so its first generator step wraps
                // modulo 2^64 under unchecked arithmetic.
                this.randSeed = (ulong)seed;
            }

            public int Next(int maxValue = int.MaxValue)
            {
                return (int)this.rand((ulong)maxValue, 0);
            }

            ulong rand(ulong maxValue = ulong.MaxValue, ulong minValue = 0)
            {
                ulong a = 1121899819;
                ulong c = 1559595546;
                ulong m = 2147483647;
                // After the first call the state stays below m, so later products with a fit in 64
                // bits.
                this.randSeed = (this.randSeed * a + c) % m;
                ulong range = maxValue - minValue;
                // Returns the state modulo range plus minValue; for Next this is 0 to maxValue-1.
                return (this.randSeed) % range + minValue;

            }


        }

        /// <summary>
        /// Compares by sortValue only and ignores index.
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


    }
}
