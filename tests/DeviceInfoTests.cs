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
            Environment.SetEnvironmentVariable("DEVICE_SERIAL_NUMBER", null);
            Environment.SetEnvironmentVariable("DEVICE_SUBSCRIBER_NUMBER", "555");

            DeviceInfo info = new DeviceInfo();

            Assert.Equal("Acme", info.Manufacture);
            Assert.Equal("HH-1", info.Model);
            Assert.Equal("2.1", info.Revision);
            Assert.Null(info.SerialNumber);
            Assert.Equal("555", info.SubscriberID);
        }
    }
}
