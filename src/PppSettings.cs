/*
 * Loads the PPP service configuration from an XML file at startup and splits the Settings root
 * into connection, device and IP routing sections. Connection entries become ConnectionSetting
 * objects that carry a group name and a singleton flag.
 */
using System.Xml;
using System.IO;
using System.Collections.Generic;
using Omron.Cxmw.Modules.Ppp.Properties;

namespace Omron.Cxmw.Modules.Ppp
{
    /// <summary>
    /// PPP service settings loaded from the XML file.
    /// </summary>
    public class PppSettings
    {
        private ConnectionSettings connections;
        private DeviceSettings devices;
        private IPRoutingSettings iproutings;

        public PppSettings()
        {
            PppLogger.SettingsTrace.Trace("PppSettings Loading xml file.");
            // The folder value is joined without a separator, so it must end with one; the folder
            // and file names are joined with the platform's separator.
            string path = System.Environment.GetEnvironmentVariable("SystemFolder_Omron", System.EnvironmentVariableTarget.Machine);
            // If the variable is unset, concatenation with null leaves only the relative part.
            path += Path.Combine("PppService", "Omron.Cxmw.Modules.Ppp.PppSettings.xml");
            if (File.Exists(path) == false)
            {
                // A missing file is reported with detail 257, separately from read errors.
                throw new PppException(1, 257,
                    Resources.IDS_E_SystemConfigurationNotFound);
            }
            try
            {
                XmlDocument xd = new XmlDocument();
                xd.Load(path);

                // If there is no Settings element this is null. The section constructors then
                // throw, and the error is wrapped below with detail 258, as is any other load or
                // parse error.
                XmlNode xn = xd.SelectSingleNode("Settings");
                connections = new ConnectionSettings(xn);
                devices = new DeviceSettings(xn);
                iproutings = new IPRoutingSettings(xn);
            }
            catch (System.Exception xe)
            {
                throw new PppException(1, 258,
                    Resources.IDS_E_SystemConfigurationCantRead,
                    xe);
            }
            PppLogger.SettingsTrace.Trace("PppSettings Loaded xml file.");
        }

        #region Properties
        public ConnectionSettings Connections
        {
            get { return connections; }
        }
        public DeviceSettings Devices
        {
            get { return devices; }
        }
        public IPRoutingSettings IPRoutings
        {
            get { return iproutings; }
        }
        #endregion
    }

    /// <summary>
    /// Connections settings.
    /// </summary>
    public class ConnectionSettings
    {
        private List<ConnectionSetting> connection = new List<ConnectionSetting>();

        /// <summary>
        /// RASConnection Constructor.
        /// </summary>
        public ConnectionSettings()
        {
            connection.Clear();
            // Without XML, one default connection is used.
            connection.Add(new ConnectionSetting());
        }

        /// <summary>
        /// Connection settings Constructor.
        /// </summary>
        /// <param name="parent">Setting data</param>
        public ConnectionSettings(XmlNode parent)
        {
            // A missing Connections element throws here, which PppSettings reports as unreadable
            // configuration.
            System.Xml.XmlNode cns = parent.SelectSingleNode("Connections");
            foreach (System.Xml.XmlNode cxn in cns.SelectNodes("Connection"))
            {
                connection.Add(new ConnectionSetting(cxn));
            }
        }

        #region Properties
        public ConnectionSetting[] Connection
        {
            // Returns a new array on each read, so callers cannot change the list.
            get { return connection.ToArray(); }
        }
        #endregion

        /// <summary>
        /// Keeps file order and duplicate groups.
        /// </summary>
        public string[] GetGroupNames()
        {
            List<string> names = new List<string>();
            foreach (ConnectionSetting c in connection)
            {
                names.Add(c.Group);
            }
            return names.ToArray();
        }
    }

    /// <summary>
    /// Connection setting.
    /// </summary>
    public class ConnectionSetting
    {
        private string group;
        private bool singleton = true;

        /// <summary>
        /// Connection settings constructor.
        /// </summary>
        public ConnectionSetting()
        {
            group = "PLC";
            singleton = true;
        }

        /// <summary>
        /// Connection settings constructor.
        /// </summary>
        /// <param name="xn">Setting data.</param>
        public ConnectionSetting(System.Xml.XmlNode xn)
        {
            System.Xml.XmlElement xe = (System.Xml.XmlElement)xn;
            // A missing attribute gives an empty group.
            group = xe.GetAttribute("group");
            // True unless the attribute equals "false" in any case. "False" gives false, while a
            // missing attribute gives "" and so true.
            singleton = xe.GetAttribute("singleton").ToLowerInvariant() != "false";
        }

        #region Properties
        public string Group
        {
            get { return group; }
        }
        public bool Singleton
        {
            get { return singleton; }
        }
        #endregion
    }
}
