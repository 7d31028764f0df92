using System.Linq;
using Xunit;

namespace ImageEncrypt.Tests
{
    public class GlbTests
    {
        [Fact]
        public void RandomSequenceIsAPermutationFixedByThePassword()
        {
            var sequence = Glb.getRandomSequence(123456, 1000);

            Assert.Equal(Enumerable.Range(0, 1000), sequence.OrderBy(i => i));
            Assert.Equal(sequence, Glb.getRandomSequence(123456, 1000));
            Assert.NotEqual(sequence, Glb.getRandomSequence(123457, 1000));
        }
    }
}
