/*
 * Checks PppSettings against TestSettings.Xml. The lookups cover agents by device name and pid,
 * groups and routing ids by product pattern, and connection groups. The tests also check the error
 * codes thrown for a missing or malformed file. Each test rewrites the shared file first.
 */
using System.IO;
using Omron.Cxmw.Modules.Ppp;
using Xunit;

namespace Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// The key contains PID_0088, which selects the USB device whose pid is "0088".
        /// </summary>
        private const string Key88 = @"USB\VID_0590&PID_0088\1";

        [Fact]
        public void LookupsReadTheWrittenFile()
        {
            PppSettings settings = TestSettings.Load();
            AgentSetting agent = settings.Devices.GetAgentSetting("USB", Key88);
            Assert.Equal(new[] { "UsbAgent", "Example.UsbAgent", "Example.dll" }, new[] { agent.Name, agent.Class, agent.Assembly });
            Assert.Equal("PLC", settings.Devices.GetGroupName("CJ2M-CPU31"));
            // Both groups of the 0088 device come back, in the order the file lists them.
            Assert.Equal(new[] { "PLC", "Later" }, settings.Devices.GetGroupNames("USB", Key88));
            Assert.Equal(0, settings.Devices.GetIPRoutingId("CJ2M-CPU31"));
            Assert.Equal(new[] { "PLC", "HMI", "Tool" }, settings.Connections.GetGroupNames());
        }

        [Fact]
        public void MissingOrMalformedFileThrowsItsCode()
        {
            File.Delete(Path.Combine("PppService", "Omron.Cxmw.Modules.Ppp.PppSettings.xml"));
            PppException missing = Assert.Throws<PppException>(() => new PppSettings());
            // A missing file throws detail code 257; a malformed one throws 258 with main code 128
            // and sub code 1.
            Assert.Equal(257u, missing.ErrorInfo.DetailCode);

            TestSettings.Write("<Settings><Connections>");
            PppException malformed = Assert.Throws<PppException>(() => new PppSettings());
            Assert.Equal(new uint[] { 128, 1, 258 }, new[] { malformed.ErrorInfo.MainCode, malformed.ErrorInfo.SubCode, malformed.ErrorInfo.DetailCode });
        }

        [Fact]
        public void ProductPatternsMatchOptionalCharactersAndRuns()
        {
            DeviceSettings devices = TestSettings.Load().Devices;
            // "CJ2MCPU31" still matches CJ2M.CPU*, so '.' can match no character, while '*'
            // matches the run "31".
            Assert.Equal("PLC", devices.GetGroupName("CJ2MCPU31"));
            // "CJ2M-XY" fails CJ2M.CPU* and NJ, then matches Later's CJ2M*.
            Assert.Equal("Later", devices.GetGroupName("CJ2M-XY"));
            Assert.Equal("HMI", devices.GetGroupName("NS5"));
            Assert.Null(devices.GetGroupName("CP1L"));
        }

        [Fact]
        public void PidIsASubstringOfTheHardwareKey()
        {
            DeviceSettings devices = TestSettings.Load().Devices;
            Assert.Equal("HmiAgent", devices.GetAgentSetting("USB", @"USB\VID_0590&PID_0099\1").Name);
            // A pid found nowhere in the key, or a device name with no entry, gives null.
            Assert.Null(devices.GetAgentSetting("USB", @"USB\VID_0590&PID_0077\1"));
            Assert.Null(devices.GetGroupNames("Serial", Key88));
        }

        [Fact]
        public void FirstMatchWinsAndAMatchWithoutRoutingEndsTheSearch()
        {
            DeviceSettings devices = TestSettings.Load().Devices;
            // CJ2M.CPU31 matches both groups, but PLC comes first, so id 0 wins over Later's 1.
            Assert.Equal(0, devices.GetIPRoutingId("CJ2M.CPU31"));
            // NJ501 stops at PLC's NJ product, which has no iprouting, so the result is -1 even
            // though Later's NJ* has 1.
            Assert.Equal(-1, devices.GetIPRoutingId("NJ501"));
            Assert.Equal(1, devices.GetIPRoutingId("NS5"));
        }

        [Fact]
        public void SingletonIsTrueForAnythingButFalse()
        {
            ConnectionSetting[] connections = TestSettings.Load().Connections.Connection;
            // "FALSE" is read as false regardless of case, and a missing attribute counts as true.
            Assert.Equal(new[] { true, false, true }, new[] { connections[0].Singleton, connections[1].Singleton, connections[2].Singleton });
        }
    }
}
