/*
 * Holds one cover entry read from an XML node: an asset name, a count, and health and defence
 * multipliers, exposed through read-only properties.
 */
using AJavaTools;
using System.Globalization;
using System.Xml;

public class CoverData {
	
	string m_assetName;
	float m_healthCoeff;
	float m_defenceCoeff;
	int m_count;
	
	/// <summary>
	/// Missing or unparsable attributes keep count 0 and both coefficients at 1.
	/// </summary>
	public CoverData(XmlNode node) {

		// Defaults are set before parsing, so a null node keeps them and leaves the asset name
		// null.
		m_count = 0;
		m_healthCoeff = 1f;
		m_defenceCoeff = 1f;
		
		if(node != null) {
			if(node.Attributes["asset"] != null) {
				m_assetName = node.Attributes["asset"].Value;
			}
			if(node.Attributes["count"] != null) {
				// A failed int.TryParse still writes 0 to m_count. The count is parsed with the
				// current culture, while the coefficients below use the invariant culture, so
				// "1.5" parses on any device locale.
				int.TryParse(node.Attributes["count"].Value, out m_count);
			}
			float coeff;
			if(node.Attributes["defenceCoeff"] != null) {
				if(float.TryParse(node.Attributes["defenceCoeff"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out coeff)) m_defenceCoeff = coeff;
			}
			if(node.Attributes["healthCoeff"] != null) {
				if(float.TryParse(node.Attributes["healthCoeff"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out coeff)) m_healthCoeff = coeff;
			}
		}
	}

	public string		assetName	{ get {return m_assetName;} }
	public float		healthCoeff	{ get {return m_healthCoeff;} }
	public float		defenceCoeff	{ get {return m_defenceCoeff;} }
	public int			count		{ get {return m_count;} }

}
