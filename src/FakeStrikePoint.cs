/*
 * A strike target that holds an absolute explosion time and a random key the strike sorts on to
 * shuffle points.
 */
using UnityEngine;

public class FakeStrikePoint : MonoBehaviour {
	
	float m_explosionTime;
	
	int m_shuffleNumber;
	
	public void SetExplosionTime (float time) {
		m_explosionTime = Time.time + time;
	}
	
	public bool NeedToExplode () {
		return Time.time >= m_explosionTime;
	}
	
	public int ShuffleNumber {
		get { return m_shuffleNumber; }
		set { m_shuffleNumber = value; }
	}
	
}
