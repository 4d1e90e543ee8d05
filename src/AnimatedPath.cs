/*
 * Drives a helicopter's scripted movement by playing named clips on the Animation found on the
 * parent of an animated dummy. Start caches the dummy, its parent and the parent's starting pose,
 * so it must run before any other call. StartAnimation restores that pose and plays "arrive". A
 * coroutine then switches to "loop" once the arrive clip's length has passed, unless a later call
 * has cleared m_playLoopAnimation. StartDeathAnimation and StartFlyAwayAnimation play "death" or
 * "fly_forward", shift the parent so the dummy sits on the given object, and parent that object
 * under the dummy so it follows the clip.
 */
using UnityEngine;
using System.Collections;


public class AnimatedPath : BasePath
{
	public  GameObject m_animatedDummy; // a dummy used to animate a path

	private Animation m_animation;
	
	private Transform m_dummyTransform;
	
	private Transform m_parentDummyTransform;

	private Transform m_destroyedObjectTransform;
	
	
	/// <summary>
	/// Pose of the animation parent captured in Start; StartAnimation resets the parent to it, and
	/// the death and fly-away offsets are computed from it.
	/// </summary>
	private Vector3 parentPosition;
	
	private Quaternion parentRotation;
	
	
	/// <summary>
	/// Death and fly-away clear this flag, so a WaitAndPlayLoopAnimation coroutine still pending
	/// from StartAnimation does not switch back to "loop".
	/// </summary>
	private bool m_playLoopAnimation = true;
	

	public Transform AnimatedTransform
	{
		get
		{
			return m_dummyTransform;
		}
	}

	void Start()
	{
		m_animation = m_animatedDummy.transform.parent.animation;
		Assert.Test(m_animation != null, "Cannot find animation in childs");
		
		m_dummyTransform = m_animatedDummy.transform;
		m_parentDummyTransform = m_dummyTransform.parent;
		parentPosition = m_parentDummyTransform.position;
		parentRotation = m_parentDummyTransform.rotation;
	}
	
	public void StartAnimation()
	{
        Debug.Log("Play helicopter's arrive animation");

        transform.position = Vector3.zero;
        transform.rotation = Quaternion.identity;
        
        m_parentDummyTransform.position = parentPosition;
        m_parentDummyTransform.rotation = parentRotation;
        
        m_playLoopAnimation = true;
        
        m_animation.Play("arrive");
        m_animation.Sample();
        
        StartCoroutine( WaitAndPlayLoopAnimation(m_animation["arrive"].length));
	}
	
	public void StartDeathAnimation(GameObject destroyedObject, GameObject explosionObject)
	{
        Debug.Log("Play helicopter's death animation");
        
        m_playLoopAnimation = false; 
        
        m_animation.Play("death");
        // Sampling right after Play applies the death clip's current state at once, so the dummy
        // position read below belongs to this clip rather than the previous one.
        m_animation.Sample();
        
        // Moves the parent so the dummy lands on the object, when the parent sits at its stored
        // position: with parentPosition (0,0,0), dummy at (5,0,0) and object at (8,0,0), the
        // parent goes to (3,0,0) and the dummy to (8,0,0).
        m_parentDummyTransform.position = destroyedObject.transform.position - m_dummyTransform.position + parentPosition;
        destroyedObject.transform.parent = m_dummyTransform;
        destroyedObject.transform.localPosition = Vector3.zero;
        
        m_destroyedObjectTransform = destroyedObject.transform;
        
        float deathTime = m_animation["death"].length;
        // The explosion fires 0.1 s before the destroyed object is removed, so
        // m_destroyedObjectTransform still exists when WaitAndExplode reads its position.
        float explodeTime = deathTime - 0.1f;
        
        Destroy(destroyedObject, deathTime);
        StartCoroutine(WaitAndExplode(explosionObject, explodeTime));
    }
	
	public void StartFlyAwayAnimation(GameObject helicopter)
	{
        Debug.Log("Play helicopter's fly away animation");
        
        m_playLoopAnimation = false;
        
        m_animation.Play("fly_forward");
        m_animation.Sample();
        
        m_parentDummyTransform.position = helicopter.transform.position - m_dummyTransform.position + parentPosition;
        helicopter.transform.parent = m_dummyTransform;
        helicopter.transform.localPosition = Vector3.zero;
	}
	
	private IEnumerator WaitAndPlayLoopAnimation(float time)
	{
		yield return new WaitForSeconds(time);
		
		if (m_playLoopAnimation) //did not change animation
		{
	        Debug.Log("Play helicopter's loop animation");
	        m_animation.Play("loop");
	        m_animation.Sample();
		}
	}
	
	private IEnumerator WaitAndExplode(GameObject explosionObject, float time)
	{
		yield return new WaitForSeconds(time);
		
		// Unity's object-to-bool test skips a null or destroyed explosion prefab.
		if (explosionObject)
		{
			Instantiate(explosionObject, m_destroyedObjectTransform.position, Quaternion.identity);
    	}
	}
	
	
}
