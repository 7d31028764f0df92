/*
 * Tests Glb's seeded shuffling: getRandomSequence must return a permutation of 0 to n-1 fixed by
 * its seed, and the byte overloads of randomSwap and randomSwapReverse must move whole pixels by a
 * position list and undo each other. Swap finds those overloads by reflection and turns them into
 * delegates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace ImageEncrypt.Tests
{
    public class GlbTests
    {
        [Fact]
        public void RandomSequenceIsAPermutationFixedByThePassword()
        {
            var sequence = Glb.getRandomSequence(123456, 1000);

            // Sorting the sequence and comparing it with 0 to 999 shows each index appears exactly
            // once.
            Assert.Equal(Enumerable.Range(0, 1000), sequence.OrderBy(i => i));
            Assert.Equal(sequence, Glb.getRandomSequence(123456, 1000));
            // A seed one apart must already give a different order.
            Assert.NotEqual(sequence, Glb.getRandomSequence(123457, 1000));
        }

        [Fact]
        public void SwapMovesWholePixelsAndReverseRestoresThem()
        {
            var rotate = new List<int> { 1, 2, 3, 4, 5, 0 };
            var swap = Swap("randomSwap");
            var reverse = Swap("randomSwapReverse");

            // Output pixel i takes input pixel rotate[i], so with 8-bit pixels {1..6} becomes
            // {2,3,4,5,6,1}.
            Assert.Equal(new byte[] { 2, 3, 4, 5, 6, 1 }, swap(new byte[] { 1, 2, 3, 4, 5, 6 }, rotate, 8, 3));

            // 1 bit, 3 pixels a row, each row padded to a byte: rows 110 and 001 become 100 and 011
            byte[] blackWhite = { 0xC0, 0x20 };
            byte[] swapped = swap(blackWhite, rotate, 1, 3);
            Assert.Equal(new byte[] { 0x80, 0x60 }, swapped);
            Assert.Equal(blackWhite, reverse(swapped, rotate, 1, 3));
        }

        // Glb.randomSwap has an overload on a WPF type, whose parameters Mono can't load: pick the byte overloads by their first parameter
        static Func<byte[], List<int>, int, int, byte[]> Swap(string name)
        {
            var method = typeof(Glb).GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)
                .Single(m => m.Name == name && TakesBytes(m));
            return (Func<byte[], List<int>, int, int, byte[]>)Delegate.CreateDelegate(typeof(Func<byte[], List<int>, int, int, byte[]>), method);
        }

        static bool TakesBytes(MethodInfo method)
        {
            try
            {
                // Reading parameters throws FileNotFoundException when a parameter type's assembly
                // can't be loaded, so such an overload counts as not taking bytes.
                return method.GetParameters()[0].ParameterType == typeof(byte[]);
            }
            catch (FileNotFoundException)
            {
                return false;
            }
        }
    }
}
