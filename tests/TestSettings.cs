/*
 * Writes the settings XML to PppService/Omron.Cxmw.Modules.Ppp.PppSettings.xml under the working
 * folder, and builds PppSettings from that file.
 */
using System.IO;
using Omron.Cxmw.Modules.Ppp;
using Xunit;

// The tests share the settings file in the working folder and the stand-in routing table.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    static public class TestSettings
    {
        /// <summary>
        /// Products are matched within a group in the order they appear here, and devices are told
        /// apart by pid. Routing id 0 uses GW1 and GW2, which IPRoutingTests fills in; id 1 uses
        /// GW3.
        /// </summary>
        public const string Xml = @"<Settings>
  <Connections>
    <Connection group=""PLC"" singleton=""true"" />
    <Connection group=""HMI"" singleton=""FALSE"" />
    <Connection group=""Tool"" />
  </Connections>
  <Devices>
    <Device name=""USB"" pid=""0088"">
      <Agent name=""UsbAgent"" class=""Example.UsbAgent"" assembly=""Example.dll"" />
      <Groups>
        <Group name=""PLC"">
          <Product name=""CJ2M.CPU*"" iprouting=""0"" />
          <Product name=""NJ"" />
        </Group>
        <Group name=""Later"">
          <Product name=""CJ2M*"" iprouting=""1"" />
          <Product name=""NJ*"" iprouting=""1"" />
        </Group>
      </Groups>
    </Device>
    <Device name=""USB"" pid=""0099"">
      <Agent name=""HmiAgent"" class=""Example.HmiAgent"" assembly=""Hmi.dll"" />
      <Groups>
        <Group name=""HMI"">
          <Product name=""NS*"" iprouting=""1"" />
        </Group>
      </Groups>
    </Device>
  </Devices>
  <IPRoutings>
    <IPRouting id=""0"" metric=""30"" samplinginterval=""200"">
      <Gateway name=""GW1"" />
      <Gateway name=""GW2"" />
    </IPRouting>
    <IPRouting id=""1"" metric=""40"" samplinginterval=""200"">
      <Gateway name=""GW3"" />
    </IPRouting>
  </IPRoutings>
</Settings>";

        static public void Write(string xml)
        {
            // CreateDirectory does nothing if the folder already exists, so repeated writes just
            // overwrite the file.
            Directory.CreateDirectory("PppService");
            File.WriteAllText(Path.Combine("PppService", "Omron.Cxmw.Modules.Ppp.PppSettings.xml"), xml);
        }

        static public PppSettings Load()
        {
            // Load always restores the default XML first, which undoes any malformed or deleted
            // file left by an earlier test.
            Write(Xml);
            return new PppSettings();
        }
    }
}
