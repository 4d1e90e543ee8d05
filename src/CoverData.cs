using AJavaTools;
using System.Xml;

public class CoverData {
	
	string m_assetName;
	float m_healthCoeff;
	float m_defenceCoeff;
	int m_count;
	
	/// <summary>
	/// Missing or unparsable attributes keep count 0 and both coefficients at 1, but a failed
	/// TryParse resets its field to 0.
	/// </summary>
	public CoverData(XmlNode node) {

		m_count = 0;
		m_healthCoeff = 1f;
		m_defenceCoeff = 1f;
		
		if(node != null) {
			if(node.Attributes["asset"] != null) {
				m_assetName = node.Attributes["asset"].Value;
			}
			if(node.Attributes["count"] != null) {
				int.TryParse(node.Attributes["count"].Value, out m_count);
			}
			if(node.Attributes["defenceCoeff"] != null) {
				float.TryParse(node.Attributes["defenceCoeff"].Value, out m_defenceCoeff);
			}
			if(node.Attributes["healthCoeff"] != null) {
				float.TryParse(node.Attributes["healthCoeff"].Value, out m_healthCoeff);
			}
		}
	}

	public string		assetName	{ get {return m_assetName;} }
	public float		healthCoeff	{ get {return m_healthCoeff;} }
	public float		defenceCoeff	{ get {return m_defenceCoeff;} }
	public int			count		{ get {return m_count;} }

}
