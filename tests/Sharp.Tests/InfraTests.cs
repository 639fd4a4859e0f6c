/*
 * xUnit tests of the Infra helpers: the [StringLcd] text check, the option list built from an
 * enum, and UsbCpuService's connect, read and write over streams. UsbCpuDevice plays the CPU, and
 * an empty MemoryStream plays a port with nothing attached.
 */
using Sharp.Infra.Common;
using Sharp.Infra.Services.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using UsbCpu;
using Xunit;

namespace Sharp.Tests
{
    public class InfraTests
    {
        /// <summary>
        /// Red has a Description and Blue has none, so both ways of naming an option are covered.
        /// </summary>
        private enum Cor
        {
            [Description("Vermelho")] Red,
            Blue
        }

        [Fact]
        public void StringLcdValidatorAcceptsOnlyTextTheDisplayShows()
        {
            // For a width of 8, "Lavagem " (8 characters) passes and "Lavagem 1" (9) fails. "Ação"
            // is expected to fail even though it fits.
            var validator = new StringLcdAttribute(8).Validator;
            Assert.True(validator("Lavagem "));
            Assert.False(validator("Lavagem 1"));
            Assert.False(validator("Ação"));
        }

        [Fact]
        public void EnumOptionsDescribeEachValue()
        {
            var options = new EnumOptionsAttribute(typeof(Cor)).Options;
            Assert.Equal(new object[] { Cor.Red, Cor.Blue }, options.Select(o => o.Value));
            // An option uses its Description when there is one, and otherwise the enum name.
            Assert.Equal(new[] { "Vermelho", "Blue" }, options.Select(o => o.Description));
        }

        private static UsbCpuService Service(params Stream[] ports)
        {
            var names = ports.Select((p, i) => "COM" + i).ToArray();
            // Each port is looked up by the position of its name, so "COM1" opens ports[1].
            return new UsbCpuService(() => names, name => ports[Array.IndexOf(names, name)]);
        }

        [Fact]
        public void ConnectFindsTheCpuOnTheSecondPortAndReportsProgress()
        {
            var silent = new MemoryStream();
            var service = Service(silent, new UsbCpuDevice("Sharp 01", "<Cpu/>"));
            var progress = new List<int>();

            Assert.True(service.Connect(progress.Add));
            Assert.Equal("Sharp 01", service.CpuName);
            Assert.Equal(new[] { 50, 100 }, progress);
        }

        [Fact]
        public void ReadReturnsTheDeviceDataAndWriteIsStoredByIt()
        {
            // The data is 614 characters long but 616 UTF-8 bytes, because ç and ã take two bytes
            // each. The device announces the byte count before it sends the data.
            var data = "<Cpu>" + new string('x', 600) + "ção</Cpu>";
            var device = new UsbCpuDevice("Sharp", data);
            var service = Service(device);
            service.Connect(p => { });
            var progress = new List<int>();

            Assert.Equal(data, service.Read(progress.Add));
            Assert.Equal(100, progress.Last());

            service.Write("<Cpu>novo</Cpu>", p => { });
            Assert.Equal("<Cpu>novo</Cpu>", device.Data);
        }

        [Fact]
        public void AnUnpluggedDeviceFailsToConnectAndToRead()
        {
            // Unplugged before connecting: Connect returns false, and Read throws the device's
            // IOException.
            var device = new UsbCpuDevice("Sharp", "<Cpu/>");
            device.Unplug();
            var service = Service(device);

            Assert.False(service.Connect(p => { }));
            Assert.Throws<IOException>(() => service.Read(p => { }));
        }

        [Fact]
        public void ADeviceUnpluggedAfterConnectingFailsTheTransfer()
        {
            // The connection succeeds, then the unplugged stream makes Write throw IOException.
            var device = new UsbCpuDevice("Sharp", "<Cpu/>");
            var service = Service(device);
            service.Connect(p => { });
            device.Unplug();

            Assert.Throws<IOException>(() => service.Write("<Cpu/>", p => { }));
        }
    }
}
