/*
 * Reads the common_settings node once, in the constructor, into public fields that other code
 * reads directly; the enemy scoring in EnemyBehaviourHuman reads the m_arcade coefficients through
 * Config.commonSettings. Each attribute is read on its own, so their order does not matter. Yes/no
 * values go through Flag, and numbers and text go through Item's readers.
 */
using System.Xml;

/// <summary>
/// Game-wide values of the settings' common_settings node, one attribute each, named as the field
/// without its "m_" prefix (e.g. PlayerHealth, arcadeWavesCount, fb_login_enabled="true").
/// A missing attribute reads as 0, false or null.
/// </summary>
public class CommonSettings
{
	public float PlayerHealth;
	public float boxExpirationTime;
	public float iap_request_timeout_sec;
	public bool hud_blood_enable;

	public bool fb_login_enabled;
	public bool fb_challenge_friends_enabled;
	public bool fb_boast_level_enabled;
	public int fb_login_hc_reward;
	public string fb_boast_level_link;
	public string fb_boast_level_picture_url;

	public int arcadeUnlockAllLocationsPrice;
	/// <summary>
	/// The number of waves per arcade mission. Arcade scoring multiplies it by the location's
	/// current arcade mission index and adds the wave number, so later missions keep raising the
	/// wave bonus.
	/// </summary>
	public int m_arcadeWavesCount;
	public float m_arcadeScoreWaveCoeff;
	public float m_arcadeScoreDistanceCoeff;
	public float m_arcadeScoreMultikillCoeff;
	public float m_arcadeScoreHeadshotsCoeff;
	public float m_arcadeScoreBossCoeff;
	public float m_arcadeScoreCarsCoeff;

	public int m_critMultikills;
	public float m_critMultikillsTime;
	public float m_critsProbMultiplier;

	public CommonSettings(XmlNode node)
	{
		PlayerHealth = Item.XmlAttrFloat(node, "PlayerHealth");
		boxExpirationTime = Item.XmlAttrFloat(node, "boxExpirationTime");
		iap_request_timeout_sec = Item.XmlAttrFloat(node, "iap_request_timeout_sec");
		hud_blood_enable = Flag(node, "hud_blood_enable");

		fb_login_enabled = Flag(node, "fb_login_enabled");
		fb_challenge_friends_enabled = Flag(node, "fb_challenge_friends_enabled");
		fb_boast_level_enabled = Flag(node, "fb_boast_level_enabled");
		fb_login_hc_reward = Item.XmlAttrInt(node, "fb_login_hc_reward");
		fb_boast_level_link = Item.XmlAttrStr(node, "fb_boast_level_link");
		fb_boast_level_picture_url = Item.XmlAttrStr(node, "fb_boast_level_picture_url");

		arcadeUnlockAllLocationsPrice = Item.XmlAttrInt(node, "arcadeUnlockAllLocationsPrice");
		m_arcadeWavesCount = Item.XmlAttrInt(node, "arcadeWavesCount");
		m_arcadeScoreWaveCoeff = Item.XmlAttrFloat(node, "arcadeScoreWaveCoeff");
		m_arcadeScoreDistanceCoeff = Item.XmlAttrFloat(node, "arcadeScoreDistanceCoeff");
		m_arcadeScoreMultikillCoeff = Item.XmlAttrFloat(node, "arcadeScoreMultikillCoeff");
		m_arcadeScoreHeadshotsCoeff = Item.XmlAttrFloat(node, "arcadeScoreHeadshotsCoeff");
		m_arcadeScoreBossCoeff = Item.XmlAttrFloat(node, "arcadeScoreBossCoeff");
		m_arcadeScoreCarsCoeff = Item.XmlAttrFloat(node, "arcadeScoreCarsCoeff");

		m_critMultikills = Item.XmlAttrInt(node, "critMultikills");
		m_critMultikillsTime = Item.XmlAttrFloat(node, "critMultikillsTime");
		m_critsProbMultiplier = Item.XmlAttrFloat(node, "critsProbMultiplier");
	}

	/// <summary>
	/// Only the exact string "true" turns a flag on, because the comparison is case-sensitive.
	/// "True", "1" and "yes" all read as false. A null string compares unequal without throwing, so
	/// an absent attribute is also false.
	/// </summary>
	static bool Flag(XmlNode node, string name)
	{
		return Item.XmlAttrStr(node, name) == "true";
	}
}
