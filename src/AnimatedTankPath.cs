/*
 * Plays "arrive" and "leave" clips on the Animation attached to the dummy object. It also exposes
 * the dummy's "ctrl_bmp" and "ctrl_armor" child transforms, looked up once in Awake, so other code
 * can follow the animated body and armor. ArriveTime and LeaveTime return the clip lengths so
 * callers can time what follows each clip.
 */
using UnityEngine;
using System.Collections;


public class AnimatedTankPath : BasePath
{
	public GameObject m_animatedDummy; // a dummy used to animate a path
	
	private Transform m_animatedBodyTransform;
	private Transform m_animatedArmorTransform;

	public Transform AnimatedBodyTransform
	{
		get
		{
			return m_animatedBodyTransform;
		}
	}
	
	public Transform AnimatedArmorTransform
	{
		get
		{
			return m_animatedArmorTransform;
		}
	}

	public float ArriveTime
	{
		get
		{
			return m_animatedDummy.animation["arrive"].length;
		}
	}
	
	public float LeaveTime
	{
		get
		{
			return m_animatedDummy.animation["leave"].length;
		}
	}

	void Awake()
	{
		m_animatedBodyTransform = Utils.FindTransform(m_animatedDummy.transform, "ctrl_bmp").transform;
		m_animatedArmorTransform = Utils.FindTransform(m_animatedDummy.transform, "ctrl_armor").transform;
	}

	void Start()
	{
		Assert.Test(m_animatedDummy.animation != null, "Cannot find animation");
	}
	
	public void StartArriveAnimation()
	{
        // The path root is reset to the world origin and identity rotation before the clip starts,
        // so the clip's motion starts from that fixed frame.
        transform.position = Vector3.zero;
        transform.rotation = Quaternion.identity;

        m_animatedDummy.animation.Play("arrive");
        m_animatedDummy.animation.Sample();
	}

	public void StartLeaveAnimation()
	{
        m_animatedDummy.animation.Play("leave");
        m_animatedDummy.animation.Sample();
    }
	
	private IEnumerator WaitAndPlayMoveAwayAnimation(float time)
	{
		yield return new WaitForSeconds(time);
		StartLeaveAnimation();
	}

	private IEnumerator WaitAndPlayArriveAnimation(float time)
	{
		yield return new WaitForSeconds(time);
		StartArriveAnimation();
	}
}
