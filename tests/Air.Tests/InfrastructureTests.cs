/*
 * Checks the licence hash, the e-mail check and the online check in the infrastructure tools.
 */
using Common.Infrastructure.Enums;
using Common.Infrastructure.Tools;
using Xunit;

namespace Air.Tests
{
    public class InfrastructureTests
    {
        [Fact]
        public void LicenceHashBindsCodeAndEmail()
        {
            // The hash must be the same on repeated calls on one machine, and must change when
            // either the code or the e-mail changes.
            string hash = HardwareTool.GetHash("CODE-1", "user@mail.example", HwIdGenerationMethodEnum.Hardware);

            Assert.Equal(hash, HardwareTool.GetHash("CODE-1", "user@mail.example", HwIdGenerationMethodEnum.Hardware));
            Assert.NotEqual(hash, HardwareTool.GetHash("CODE-2", "user@mail.example", HwIdGenerationMethodEnum.Hardware));
            Assert.NotEqual(hash, HardwareTool.GetHash("CODE-1", "other@mail.example", HwIdGenerationMethodEnum.Hardware));
        }

        [Fact]
        public void EmailCheckTakesGoodAndRefusesMalformed()
        {
            Assert.True(WebTool.IsEmailValid("user@mail.example"));
            // An address whose domain has no dot, an address with a space and an empty string are
            // all expected to be refused.
            Assert.False(WebTool.IsEmailValid("user@mail"));
            Assert.False(WebTool.IsEmailValid("user mail@mail.example"));
            Assert.False(WebTool.IsEmailValid(""));
        }

        [Fact]
        public void MachineWithNetworkIsOnlineWithoutTheLicenceHost()
        {
            // This machine reaches its package registries, but no licence host.
            Assert.True(WebTool.IsOnline());
        }
    }
}
