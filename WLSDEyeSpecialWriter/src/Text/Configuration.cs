using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using WLSDManagerLib.WLSDCard;

namespace WLSDEyeSpecialWriter.Text
{
	public class Configuration
	{
		/// <summary>
		/// The spec is kept by the instance and read only when Save runs. A null spec makes
		/// _JSONContents throw.
		/// </summary>
		private WLSDCardSpec _CardSpec;

		public Configuration(WLSDCardSpec cardSpec)
		{
			_CardSpec = cardSpec;
		}

		public void Save(string filePath)
		{
			// The serializer is built for JsonSerialize, so only members marked DataMember become
			// JSON keys.
			DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(JsonSerialize));
			// FileMode.Create replaces any existing file.
			FileStream fs = new FileStream(filePath, FileMode.Create);
			serializer.WriteObject(fs, _JSONContents());
			fs.Close();
		}

		private JsonSerialize _JSONContents()
		{
			return new JsonSerialize
			{
				Limit_RSSI = _CardSpec.WLSDCardSetting.WLSDCardMode.Limit_RSSI,
				DHCP_Enabled = _CardSpec.WLSDCardSetting.CONFIG.DHCP_Enabled,
				IP_Address = _CardSpec.WLSDCardSetting.CONFIG.IP_AddressStr.Equals("0.0.0.0") ? "" : _CardSpec.WLSDCardSetting.CONFIG.IP_AddressStr,
				Subnet_Mask = _CardSpec.WLSDCardSetting.CONFIG.Subnet_MaskStr.Equals("0.0.0.0") ? "" : _CardSpec.WLSDCardSetting.CONFIG.Subnet_MaskStr,
				Default_Gateway = _CardSpec.WLSDCardSetting.CONFIG.Default_GatewayStr.Equals("0.0.0.0") ? "" : _CardSpec.WLSDCardSetting.CONFIG.Default_GatewayStr,
				Preferred_DNS_Server = _CardSpec.WLSDCardSetting.CONFIG.Preferred_DNS_ServerStr.Equals("0.0.0.0") ? "" : _CardSpec.WLSDCardSetting.CONFIG.Preferred_DNS_ServerStr,
				Alternate_DNS_Server = _CardSpec.WLSDCardSetting.CONFIG.Alternate_DNS_ServerStr.Equals("0.0.0.0") ? "" : _CardSpec.WLSDCardSetting.CONFIG.Alternate_DNS_ServerStr,
				APPINFO = _CardSpec.WLSDCardSetting.CONFIG.APPINFO,
				APPNAME = _CardSpec.WLSDCardSetting.CONFIG.APPNAME,
				APPNETWORKKEY = _CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY,
				APPSSID = _CardSpec.WLSDCardSetting.CONFIG.APPSSID,
				// ↓UIに表示してないので、ログから取得したものを使用
				MacAddress = _CardSpec.WLSDMonitorSetting.MacAddress
			};
		}
	}

	/// <summary>
	/// The DataMember names fix the JSON keys, so renaming a property does not change the output.
	/// </summary>
	[DataContract]
	public class JsonSerialize
	{
		/// <summary>
		/// Limit_RSSI is the only int member, so it is written as a JSON number. The others are
		/// strings, and a null string is written as JSON null.
		/// </summary>
		[DataMember(Name = "Limit_RSSI")]
		public int Limit_RSSI { get; set; }
		[DataMember(Name = "DHCP_Enabled")]
		public string DHCP_Enabled { get; set; }
		[DataMember(Name = "IP_Address")]
		public string IP_Address { get; set; }
		[DataMember(Name = "Subnet_Mask")]
		public string Subnet_Mask { get; set; }
		[DataMember(Name = "Default_Gateway")]
		public string Default_Gateway { get; set; }
		[DataMember(Name = "Preferred_DNS_Server")]
		public string Preferred_DNS_Server { get; set; }
		[DataMember(Name = "Alternate_DNS_Server")]
		public string Alternate_DNS_Server { get; set; }
		[DataMember(Name = "APPINFO")]
		public string APPINFO { get; set; }
		[DataMember(Name = "APPNAME")]
		public string APPNAME { get; set; }
		[DataMember(Name = "APPNETWORKKEY")]
		public string APPNETWORKKEY { get; set; }
		[DataMember(Name = "APPSSID")]
		public string APPSSID { get; set; }
		[DataMember(Name = "MacAddress")]
		public string MacAddress { get; set; }
	}
}
