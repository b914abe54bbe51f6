using Evletia.SerialComm.Framework.Interfaces;
using Xunit;

namespace Evletia.Tests.NokiaAPI
{
    /// <summary>
    /// Joining the Phone collection hands this class the collection's single PhoneFixture, and
    /// xUnit never runs two tests of one collection at once.
    /// </summary>
    [Collection("Phone")]
    public class PhoneSettingsModuleTests
    {
        private IPhoneSettingsModule settings;

        public PhoneSettingsModuleTests(PhoneFixture phone)
        {
            settings = phone.Api.PhoneSettings;
        }

        [Fact]
        public void SettingsAreRead()
        {
            Assert.True(settings.RestoreStoredProfile());
            Assert.Equal(15.99, settings.GetSignalQuality());
            Assert.Equal(80, settings.GetBatteryCharge());
            Assert.Equal("Phone Stub", settings.GetManufacturerIdentification());
            Assert.Equal("Stub 1", settings.GetModelIdentification());
            Assert.Equal("V 1.00", settings.GetFirmwareVersion());
            Assert.Equal("350000000000001", settings.GetEquipmentSerialNumber());
        }
    }
}
