/*
 * Checks activation-code validation and when stored licence data counts as valid.
 */
using Common.Licensing.DataModels;
using Common.Licensing.Helpers;
using Xunit;

namespace Air.Tests
{
    public class LicensingTests
    {
        [Fact]
        public void EmptyAndMalformedCodeIsRefused()
        {
            Assert.True(ValidationHelper.IsValidActivationCode("AB12-CD34"));
            Assert.False(ValidationHelper.IsValidActivationCode(""));
            // A space is refused where a hyphen is taken.
            Assert.False(ValidationHelper.IsValidActivationCode("AB12 CD34"));
        }

        [Fact]
        public void StoredLicenceIsValidOnlyWithCodeEmailAndHash()
        {
            var data = new SeldazaUserData { Code = "AB12", Email = "user@mail.example", Hash = "h" };
            Assert.True(data.IsValid());

            // Reset must clear the data so that it no longer validates.
            data.Reset();
            Assert.False(data.IsValid());

            // Data holding only an e-mail, copied over the reset data, still isn't valid, because
            // the code and hash are still missing.
            new SeldazaUserData { Email = "user@mail.example" }.CopyTo(data);
            Assert.False(data.IsValid());
        }
    }
}
