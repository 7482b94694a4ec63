/*
 * Checks that DeviceInfo takes each value from its environment variable and leaves a value null
 * when that variable is unset: first with only the serial number missing, then with every variable
 * missing.
 */
using System;
using Xunit;

namespace Optimizer.Tests
{
    public class DeviceInfoTests
    {
        [Fact]
        public void ValuesComeFromTheLineAndAnAbsentOneStaysNull()
        {
            Environment.SetEnvironmentVariable("DEVICE_MANUFACTURER", "Acme");
            Environment.SetEnvironmentVariable("DEVICE_MODEL", "HH-1");
            Environment.SetEnvironmentVariable("DEVICE_REVISION", "2.1");
            // Setting a variable to null removes it, so SerialNumber should read null while the
            // other four still come through.
            Environment.SetEnvironmentVariable("DEVICE_SERIAL_NUMBER", null);
            Environment.SetEnvironmentVariable("DEVICE_SUBSCRIBER_NUMBER", "555");

            DeviceInfo info = new DeviceInfo();

            Assert.Equal("Acme", info.Manufacture);
            Assert.Equal("HH-1", info.Model);
            Assert.Equal("2.1", info.Revision);
            Assert.Null(info.SerialNumber);
            Assert.Equal("555", info.SubscriberID);

            // With the radio off the first general-info call fails and every value stays null.
            foreach (string name in new[] { "DEVICE_MANUFACTURER", "DEVICE_MODEL", "DEVICE_REVISION", "DEVICE_SUBSCRIBER_NUMBER" })
                Environment.SetEnvironmentVariable(name, null);
            // This instance is built after the variables are cleared, so it sees only their
            // absence. SerialNumber was already unset above and is not checked again.
            info = new DeviceInfo();
            Assert.Null(info.Manufacture);
            Assert.Null(info.Model);
            Assert.Null(info.Revision);
            Assert.Null(info.SubscriberID);
        }
    }
}
