/// <summary>
/// アプリの設定 (Resources/Setting)
/// </summary>
public class Setting : Singleton<Setting> {
	public string ClientVersion { get; set; }
	public string Revision { get; set; }
	public string ReleaseStage { get; set; }
	public string ApiProtocol { get; set; }
	public string ApiHost { get; set; }
	public string AssetBundleHost { get; set; }
	public string InformationProtocol { get; set; }
	public string InformationHost { get; set; }
	public string InquiryAddress { get; set; }
	public string StoreURL { get; set; }
	public string OfficialSiteURL { get; set; }
	public string HelpSiteURL { get; set; }
	public string HelpOtherURL { get; set; }
	public string PhotonClientVersion { get; set; }
	public string PhotonHost { get; set; }
	public string MATAdvertiserId { get; set; }
	public string MATConversionKey { get; set; }

	public Setting() {
		var yaml = new Yaml("Setting");
		ClientVersion       = yaml.Get("ClientVersion", string.Empty);
		Revision            = yaml.Get("Revision", string.Empty);
		ReleaseStage        = yaml.Get("ReleaseStage", string.Empty);
		ApiProtocol         = yaml.Get("ApiProtocol", "http");
		ApiHost             = yaml.Get("ApiHost", string.Empty);
		AssetBundleHost     = yaml.Get("AssetBundleHost", string.Empty);
		InformationProtocol = yaml.Get("InformationProtocol", "http");
		InformationHost     = yaml.Get("InformationHost", string.Empty);
		InquiryAddress      = yaml.Get("InquiryAddress", string.Empty);
		StoreURL            = yaml.Get("StoreURL", string.Empty);
		OfficialSiteURL     = yaml.Get("OfficialSiteURL", string.Empty);
		HelpSiteURL         = yaml.Get("HelpSiteURL", string.Empty);
		HelpOtherURL        = yaml.Get("HelpOtherURL", string.Empty);
		PhotonClientVersion = yaml.Get("PhotonClientVersion", string.Empty);
		PhotonHost          = yaml.Get("PhotonHost", string.Empty);
		MATAdvertiserId     = yaml.Get("MATAdvertiserId", string.Empty);
		MATConversionKey    = yaml.Get("MATConversionKey", string.Empty);
	}

	public string ApiURL {
		get { return string.Format("{0}://{1}", ApiProtocol, ApiHost); }
	}
}
