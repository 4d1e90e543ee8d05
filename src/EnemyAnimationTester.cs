/*
 * Test component that builds an enemy model from the assigned model data and cycles through the
 * given clips, crossfading to the next on each left click and wrapping back to the first.
 */
using UnityEngine;

public class EnemyAnimationTester : MonoBehaviour {
	
	public EnemyModelDataHuman m_modelData;
	public AnimationClip[] m_animations;
	public float m_timeScale = 1.0f;
	
	private Animation m_anim;
	private int m_curAnimationID;
	
	// Use this for initialization
	void Start () {
		GameObject obj = new GameObject("Enemy");
		EnemyModelHuman model = obj.AddComponent<EnemyModelHuman>();
		model.m_modelData = m_modelData;
		model.Instantiate(EnemyTypeData.ThreatStatusType.General);
		m_anim = model.ModelAnimation;
		
		m_curAnimationID = 0;
		
		m_anim.Play(m_animations[m_curAnimationID].name);
	}
	
	// Update is called once per frame
	void Update () {
		// Applied every frame, so the time scale can be changed while running.
		Time.timeScale = m_timeScale;
		
		if (Input.GetMouseButtonDown(0)) {
			m_curAnimationID++;
			if (m_curAnimationID >= m_animations.Length)
				m_curAnimationID = 0;
			m_anim.CrossFade(m_animations[m_curAnimationID].name);
		}
	}
}
