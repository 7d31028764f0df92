/*
 * Tests write the shared application settings before calling Glb.checkVerificationCode, and
 * separately check that RandomSequence's string swap is undone by its reverse with the same seed.
 */
using Xunit;

namespace ImageEncrypt.Tests
{
    // The licence check must refuse; these tests never make a valid key.
    public class VerificationCodeTests
    {
        [Fact]
        public void WithoutRegistrationCodeStoresOneAndRefuses()
        {
            // -1 means no registration code is stored yet.
            Properties.Settings.Default.registrationCode = -1;

            Assert.False(Glb.checkVerificationCode());
            // The refused check must still leave a six-digit registration code, 100000 to 999999.
            Assert.InRange(Properties.Settings.Default.registrationCode, 100000, 999999);
        }

        [Fact]
        public void WrongVerificationCodeIsRefused()
        {
            Properties.Settings.Default.userMailbox = "user@example.com";
            Properties.Settings.Default.registrationCode = 123456;
            Properties.Settings.Default.verificationCode = "0123456789ABCDEF";

            Assert.False(Glb.checkVerificationCode());
        }

        [Fact]
        public void RandomSwapReverseRestoresTheString()
        {
            string text = "0123456789ABCDEF";
            string swapped = RandomSequence.RandomSequence.randomSwap(text, 123456);

            // Checking that the text changed ensures the round trip below proves more than a
            // no-op.
            Assert.NotEqual(text, swapped);
            Assert.Equal(text, RandomSequence.RandomSequence.randomSwapReverse(swapped, 123456));
        }
    }
}
