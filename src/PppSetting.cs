/*
 * Builds a tree of PPP device settings, either from XML or as a single built-in default chain when
 * the parameterless constructors are used. DeviceSettings reads Devices/Device elements. Each
 * DeviceSetting takes its name and pid attributes, an Agent child and Groups/Group children, and
 * each group holds Product entries. Lookups walk down this tree in list order, and the first match
 * wins. A device is chosen by name plus a pid found inside a hardware key, and products are found
 * by wildcard patterns. IPRoutingSettings is a separate list read from IPRoutings/IPRouting with
 * Gateway children; products carry an iprouting number and routing entries carry an id.
 */
using System;
using System.Xml;
using System.Collections.Generic;

namespace Omron.Cxmw.Modules.Ppp
{
	/// <summary>
	/// デバイス設定情報
	/// </summary>
	public class DeviceSettings
	{
		/// <summary>
		/// Holds one device from the parameterless constructor, or one per Device element (possibly
		/// zero) from the XML constructor; its order decides which device wins every lookup.
		/// </summary>
		private List<DeviceSetting> device = new List<DeviceSetting>();
		
		/// <summary>
		/// デバイス設定情報
		/// </summary>
		public DeviceSettings()
		{
			device.Clear();
			// The default device brings its own default agent, group and product through their
			// parameterless constructors.
			device.Add(new DeviceSetting());
		}
		
		/// <summary>
		/// デバイス設定情報
		/// </summary>
		/// <param name="parent">XML</param>
		public DeviceSettings(XmlNode parent)
		{
			// A parent without a Devices child makes SelectSingleNode return null, so the chained
			// SelectNodes call throws NullReferenceException.
			foreach (XmlNode xn in parent.SelectSingleNode("Devices").SelectNodes("Device")) {
				device.Add(new DeviceSetting(xn));
			}
		}
		/// <summary>デバイス情報を取得</summary>
		/// <returns>デバイス情報配列</returns>
		public DeviceSetting[] Device {
			// ToArray builds a new array on each read, so replacing entries in it leaves the list
			// unchanged; the DeviceSetting objects themselves are shared.
			get { return device.ToArray(); }
		}
		
		/// <summary>
		/// エージェント情報を取得
		/// </summary>
		/// <param name="deviceName">デバイス名</param>
		/// <param name="hardwareKey">ハードウェアキー</param>
		/// <returns>エージェント情報</returns>
		public AgentSetting GetAgentSetting(string deviceName, string hardwareKey)
		{
			// With zero devices the loop is skipped and null is returned.
			if (device.Count > 0) {
				foreach (DeviceSetting dev in device) {
					if (dev.Name == deviceName) {
						// The pid is matched as a substring of the hardware key, so a key
						// containing "0088" matches the default device. A null key throws, and an
						// empty pid (missing attribute) matches any key because Contains("") is
						// true.
						if (hardwareKey.Contains(dev.Pid) == true) {
							return dev.Argent;
						}
					}
				}
			}
			return null;
		}
		
		/// <summary>グループ名を取得</summary>
		/// <param name="ProductName">製品名</param>
		/// <returns>グループ名</returns>
		public string GetGroupName(string ProductName)
		{
			if (device.Count > 0) {
				foreach (DeviceSetting dev in device) {
					// Ignores the device name and pid, searching every device's groups until one
					// reports a group for the product.
					string name = dev.GetGroupName(ProductName);
					if (name != null) return name;
				}
			}
			return null;
		}
		
		/// <summary>
		/// グループ名一覧を取得
		/// </summary>
		/// <param name="DeviceName">デバイス名</param>
		/// <param name="hardwareKey">ハードウェアキー</param>
		/// <returns>グループ名配列</returns>
		public string[] GetGroupNames(string DeviceName, string hardwareKey)
		{
			if (device.Count > 0) {
				foreach (DeviceSetting dev in device) {
					if (dev.Name == DeviceName) {
						if (hardwareKey.Contains(dev.Pid) == true) {
							// Returns the names of all groups of the first device matching both
							// name and pid, or null if no device matches.
							return dev.GetGroupNames();
						}
					}
				}
			}
			return null;
		}
		
		/// <summary>IPRouting情報のIDを取得</summary>
		/// <param name="ProductName">製品名</param>
		/// <returns>IPRouting情報ID</returns>
		public int GetIPRoutingId(string ProductName)
		{
			if (device.Count > 0) {
				foreach (DeviceSetting dev in device) {
					// -1 means not found. A matching product without an iprouting value also
					// yields -1, so the search moves on to the next device.
					int id = dev.GetIPRoutingId(ProductName);
					if (id != -1) return id;
				}
			}
			return -1;
		}
	}
	
	/// <summary>
	/// デバイス設定情報
	/// </summary>
	public class DeviceSetting
	{
		/// <summary>
		/// デバイス設定情報
		/// </summary>
		public DeviceSetting()
		{
			Name = "OMRON USB DirectLine";
			Pid = "0088";
			Argent = new AgentSetting();
			Groups = new GroupSettings();
		}
		
		/// <summary>
		/// デバイス設定情報
		/// </summary>
		/// <param name="xn">XML</param>
		public DeviceSetting(XmlNode xn)
		{
			XmlElement xe = (XmlElement)xn;
			// GetAttribute returns an empty string, not null, when the attribute is absent.
			Name = xe.GetAttribute("name");
			Pid = xe.GetAttribute("pid");
			// Agent and Groups are looked up as direct children of this Device element.
			Argent = new AgentSetting(xe);
			Groups = new GroupSettings(xe);
		}
		/// <summary>デバイス名を取得</summary>
		/// <returns>デバイス名</returns>
		public string Name { get; private set; }
		/// <summary>PIDを取得</summary>
		/// <returns>PID</returns>
		public string Pid { get; private set; }
		/// <summary>エージェント情報を取得</summary>
		/// <returns>エージェント情報</returns>
		public AgentSetting Argent { get; private set; }
		/// <summary>グループ情報を取得</summary>
		/// <returns>グループ情報</returns>
		public GroupSettings Groups { get; private set; }
		
		/// <summary>グループ名を取得</summary>
		/// <param name="ProductName">製品名</param>
		/// <returns>グループ名</returns>
		public string GetGroupName(string ProductName)
		{
			// Both constructors set Groups, so this guard only matters if that changes.
			if (Groups == null) return null;
			return Groups.GetGroupName(ProductName);
		}
		
		/// <summary>グループ名一覧を取得</summary>
		/// <returns>グループ名配列</returns>
		public string[] GetGroupNames()
		{
			if (Groups == null) return null;
			return Groups.GetGroupNames();
		}
		
		/// <summary>IPRouting情報IDを取得</summary>
		/// <param name="ProductName">製品名</param>
		/// <returns>IPRouting情報ID</returns>
		public int GetIPRoutingId(string ProductName)
		{
			if (Groups == null) return -1;
			return Groups.GetIPRoutingId(ProductName);
		}
	}
	
	/// <summary>
	/// エージェント名
	/// </summary>
	public class AgentSetting
	{
		private string name;
		private string classname;
		private string assembly;
		
		/// <summary>
		/// エージェント名
		/// </summary>
		public AgentSetting()
		{
			name      = "PppUsbAgent";
			classname = "Omron.Cxmw.Modules.Ppp.PppUsbAgent";
			assembly  = "Omron.Cxmw.Modules.Ppp.PppUsbAgent.dll";
		}
		
		/// <summary>
		/// エージェント名
		/// </summary>
		/// <param name="parent">XML</param>
		public AgentSetting(XmlNode parent)
		{
			// A missing Agent child makes the cast yield null, and the following GetAttribute call
			// throws NullReferenceException.
			XmlElement xe = (XmlElement)parent.SelectSingleNode("Agent");
			name      = xe.GetAttribute("name");
			classname = xe.GetAttribute("class");
			assembly  = xe.GetAttribute("assembly");
		}
		/// <summary>エージェント名を取得</summary>
		/// <returns>エージェント名</returns>
		public string Name { get { return name; } }
		/// <summary>エージェントで使用するクラス名を取得</summary>
		/// <returns>クラス名</returns>
		public string Class { get { return classname; } }
		/// <summary>エージェントのアセンブリ名を取得</summary>
		/// <returns>アセンブリ名</returns>
		public string Assembly{ get { return assembly; } }
	}
	
	/// <summary>
	/// グループ情報
	/// </summary>
	public class GroupSettings
	{
		List<GroupSetting> group = new List<GroupSetting>();
		/// <summary>
		/// グループ情報
		/// </summary>
		public GroupSettings()
		{
			group.Clear();
			group.Add(new GroupSetting());
		}
		
		/// <summary>
		/// グループ情報
		/// </summary>
		/// <param name="parent">XML</param>
		public GroupSettings(XmlNode parent)
		{
			// Same rule as for devices: without a Groups child this throws. Group order sets
			// lookup priority.
			foreach (XmlNode xn in parent.SelectSingleNode("Groups").SelectNodes("Group")) {
				group.Add(new GroupSetting(xn));
			}
		}
		/// <summary>グループ情報を取得</summary>
		/// <returns>グループ情報配列</returns>
		public GroupSetting[] Group { get { return group.ToArray(); } }
		/// <summary>グループ名を取得</summary>
		/// <param name="ProductName">製品名</param>
		/// <returns>グループ名</returns>
		public string GetGroupName(string ProductName)
		{
			if (group.Count > 0) {
				foreach (GroupSetting pt in group) {
					// Returns the name of the first group, in list order, that holds a product
					// whose pattern matches.
					if (pt.GetProduct(ProductName) != null) return pt.Name;
				}
			}
			return null;
		}
		
		/// <summary>グループ名一覧を取得</summary>
		/// <returns>グループ名配列</returns>
		public string[] GetGroupNames()
		{
			List<string> array = new List<string>();
			// An empty group list gives null rather than an empty array, so callers must check for
			// null.
			if (group.Count > 0) {
				foreach (GroupSetting pt in group) {
					array.Add(pt.Name);
				}
				return array.ToArray();
			}
			return null;
		}
		
		/// <summary>IPRouting情報IDを取得</summary>
		/// <param name="ProductName">製品名</param>
		/// <returns>IPRouting情報ID</returns>
		public int GetIPRoutingId(string ProductName)
		{
			if (group.Count > 0) {
				foreach (GroupSetting pt in group) {
					ProductSetting ps = pt.GetProduct(ProductName);
					// Returns the routing number of the first matching product across all groups,
					// even when that number is -1.
					if (ps != null) return ps.IPRouting;
				}
			}
			return -1;
		}
	}
	
	/// <summary>
	/// グループ情報
	/// </summary>
	public class GroupSetting
	{
		private string name;
		List<ProductSetting> product = new List<ProductSetting>();
		
		/// <summary>
		/// グループ情報
		/// </summary>
		public GroupSetting()
		{
			// The default group is named "PLC" and holds one default product.
			name = "PLC";
			product.Clear();
			product.Add(new ProductSetting());
		}
		
		/// <summary>
		/// グループ情報
		/// </summary>
		/// <param name="xn">XML</param>
		public GroupSetting(XmlNode xn)
		{
			XmlElement xe = (XmlElement)xn;
			name = xe.GetAttribute("name");
			// Product elements must be direct children of the Group element.
			foreach (XmlNode n in xn.SelectNodes("Product")) {
				product.Add(new ProductSetting(n));
			}
		}
		/// <summary>グループ名を取得</summary>
		/// <returns>グループ名</returns>
		public string Name { get { return name; } }
		/// <summary>製品情報を取得</summary>
		/// <returns>製品情報配列</returns>
		public ProductSetting[] Product { get { return product.ToArray(); } }
		/// <summary>製品情報を取得</summary>
		/// <param name="ProductName">製品名</param>
		/// <returns>製品情報</returns>
		public ProductSetting GetProduct(string ProductName)
		{
			if (product.Count > 0) {
				foreach (ProductSetting pt in product) {
					// Turns the stored name into a regex. Each "." becomes ".?" (zero or one of
					// any character) and each "*" becomes ".*". For example, "CJ2M.CPU*" becomes
					// "CJ2M.?CPU.*", which matches "CJ2M-CPU31" and "CJ2MCPU31". Other regex
					// metacharacters in the name pass through unchanged.
					string PattenForName = pt.Name.Replace(".", ".?");
					PattenForName = PattenForName.Replace("*", ".*");
					// IsMatch is not anchored, so the pattern may match anywhere in the product
					// name: "NJ" also matches "SYSMAC-NJ501".
					if (System.Text.RegularExpressions.Regex.IsMatch(ProductName, PattenForName)) {
						return pt;
					}
				}
			}
			return null;
		}
	}
	
	/// <summary>
	/// 製品情報
	/// </summary>
	public class ProductSetting
	{
		string name;
		string iprouting;
		
		/// <summary>
		/// 製品情報
		/// </summary>
		public ProductSetting()
		{
			// iprouting stays null here, so IPRouting returns -1 for the default product.
			name = "SYSMAC-NJ";
		}
		
		/// <summary>
		/// 製品情報
		/// </summary>
		/// <param name="xn">XML</param>
		public ProductSetting(XmlNode xn)
		{
			XmlElement xe = (XmlElement)xn;
			name = xe.GetAttribute("name");
			iprouting = xe.GetAttribute("iprouting");
		}
		/// <summary>製品名を取得</summary>
		/// <returns>製品名</returns>
		public string Name { get { return name; } }
		/// <summary>IPRouting情報IDを取得</summary>
		/// <returns>IPRouting情報ID</returns>
		public int IPRouting { get { 
			// A null field (default constructor) or an empty one (missing attribute) gives -1.
			// Non-numeric text makes Int32.Parse throw FormatException.
			if (iprouting == null || iprouting == "") return -1;
			return Int32.Parse (iprouting); } }
	}
	
	/// <summary>
	/// IPRouting定義
	/// </summary>
	public class IPRoutingSettings
	{
		/// <summary>
		/// IPRouting定義
		/// </summary>
		List<IPRoutingSetting> iproutings = new List<IPRoutingSetting>();
		/// <summary>
		/// IPRouting定義
		/// </summary>
		public IPRoutingSettings()
		{
			// The parameterless constructor leaves exactly one default routing entry.
			iproutings.Clear();
			iproutings.Add(new IPRoutingSetting());
		}
		/// <summary>
		/// IPRouting定義
		/// </summary>
		/// <param name="parent">XML</param>
		public IPRoutingSettings(XmlNode parent)
		{
			// Without an IPRoutings child this throws NullReferenceException, as with devices and
			// groups.
			foreach (XmlNode xn in parent.SelectSingleNode("IPRoutings").SelectNodes("IPRouting")) {
				iproutings.Add(new IPRoutingSetting(xn));
			}
		}
		/// <summary>IPRouting定義を取得</summary>
		/// <returns>IPRouting定義</returns>
		public IPRoutingSetting[] IPRouting { get { return iproutings.ToArray(); } }
	}
	
	/// <summary>
	/// IPRouting定義
	/// </summary>
	public class IPRoutingSetting
	{
		List<GatewaySetting> gateways = new List<GatewaySetting>();
		private string id;
		private string metric;
		private string samplinginterval;
		
		/// <summary>
		/// IPRouting定義
		/// </summary>
		public IPRoutingSetting()
		{
			gateways.Clear();
			gateways.Add(new GatewaySetting());
			// Defaults are kept as text like the XML values and parsed only when the properties
			// are read.
			id				 = "0";
			metric			 = "100";
			samplinginterval = "5000";
		}
		
		/// <summary>
		/// IPRouting定義
		/// </summary>
		/// <param name="xn">XML</param>
		public IPRoutingSetting(XmlNode xn)
		{
			XmlElement xe = (XmlElement)xn;
			// Values stay as text. A missing attribute stores "", which makes the matching ID,
			// Metric or SamplingInterval property throw FormatException on read rather than here.
			id				 = xe.GetAttribute("id");
			metric			 = xe.GetAttribute("metric");
			samplinginterval = xe.GetAttribute("samplinginterval");
			// Gateway elements must be direct children of the IPRouting element. Zero gateways
			// leaves the list empty.
			foreach (XmlNode n in xn.SelectNodes("Gateway")) {
				gateways.Add(new GatewaySetting(n));
			}
		}
		/// <summary>ゲートウェイを取得</summary>
		/// <returns>ゲートウェイ配列</returns>
		public GatewaySetting[] Gateways { get { return gateways.ToArray(); } }
		/// <summary>IPRoutingIDを取得</summary>
		/// <returns>IPRoutingID</returns>
		public int ID { get { return Int32.Parse(id); } }
		/// <summary>メトリックを取得</summary>
		/// <returns>メトリック</returns>
		public int Metric { get { return Int32.Parse(metric); } }
		/// <summary>サンプリング間隔を取得</summary>
		/// <returns>サンプリング間隔</returns>
		public int SamplingInterval { get { return Int32.Parse(samplinginterval); } }
	}
	
	/// <summary>
	/// ゲートウェイ情報
	/// </summary>
	public class GatewaySetting
	{
		private string name;
		
		/// <summary>
		/// ゲートウェイ情報
		/// </summary>
		public GatewaySetting()
		{
			// The single gateway name used by the default routing entry.
			name = "Gateway.EIP";
		}
		
		/// <summary>
		/// ゲートウェイ情報
		/// </summary>
		/// <param name="xn">XML</param>
		public GatewaySetting(XmlNode xn)
		{
			XmlElement xe = (XmlElement)xn;
			// A missing name attribute gives an empty string.
			name = xe.GetAttribute("name");
		}
		/// <summary>ゲートウェイ名を取得</summary>
		/// <returns>ゲートウェイ名</returns>
		public string Name { get { return name; } }
	}
}
