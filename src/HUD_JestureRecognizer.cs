using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Tracks raw touches from the UIManager pointer listener, follows one aiming finger and raises
/// pinch zoom and two-finger slide messages on this object.
/// </summary>
public class HUD_JestureRecognizer : MonoBehaviour
{
	// max time between primary (screen center) press and secondary (screen opposite to primary press point relative to screen center) press at which action is still triggered
	private const float MAGIC_TIME = 0.08f;
	private const float DELAY_AFTER_RELEASE = 0.3f;

	private float m_zoomThreshold = 30;

	// threshold for sum of two touch events needed to qualify as two-finger slide
	private float m_twoFingerSlideThreshold = 30;

	private float m_minDelayBetweenJestures = 0.3f;

	public class MyPtrInfo
	{
		public int actionID;
		public Vector3 devicePos;
		public Vector3 origPos;
		public Vector3 inputDelta;

		public static MyPtrInfo CreateFrom(POINTER_INFO ptr)
		{
			return new MyPtrInfo{actionID = ptr.actionID, devicePos = ptr.devicePos, origPos = ptr.origPos, inputDelta = Vector3.zero};
		}

		public void UpdateFrom(POINTER_INFO ptr)
		{
			if(actionID == ptr.actionID)
			{
				if(devicePos == origPos)
				{
					// The first move after the press is quartered, so a finger that starts moving
					// does not jump the aim.
					inputDelta = ptr.inputDelta/4.0f;
				}
				else
				{
					inputDelta = ptr.inputDelta;
				}
				devicePos = ptr.devicePos;
			}
		}
	}

	private int dbg_p_ticks;
	private float dbg_p_time;
	private Vector3 m_p_tgt;
	private Vector3 m_p_pos;

	private float m_primaryTimer;
	private float m_secondaryTimer;
	private float m_jestureTimer;
	private float m_delayAfterReleaseTimer;

	private Vector3 originalPos;
	private Vector3 targetPos;
	private Vector3 previousUserInputDelta;
	private int targetActionID = -1;
	private int currentTrackingId;

	private ArrayList m_trackedTouches; // NOTE: indexes in arraylist are NOT points finger index on screen
		
	// input delta from user interactions on screen
	public Vector3 GetPrimaryTouchDelta()
	{
		Vector3 userDelta = targetPos - originalPos;
		
		userDelta = Vector3.Lerp(previousUserInputDelta, userDelta, 0.5f);
		userDelta.x = Mathf.Clamp(userDelta.x, -85.0f, 85.0f);
		userDelta.y = Mathf.Clamp(userDelta.y, -85.0f, 85.0f);
		
		previousUserInputDelta = userDelta;
		return previousUserInputDelta;
	}

	private void Awake()
	{
		m_trackedTouches = new ArrayList(5);
		
		UIManager mgr = GetComponent<UIManager>();
		if(mgr)
		{
			mgr.AddMouseTouchPtrListener(OnInput);
		}

		previousUserInputDelta = originalPos = targetPos = new Vector3(0,0,0);
		currentTrackingId = -1;
	}

	float delta_zoom;
	Vector3 delta_avg;

	private bool receivedEvent = false;
	private float timeSinceLastTouch=0.0f;
	
	void Update()
	{
		// DEBUGGING
		if(Application.isEditor)
		{
			if(Input.GetKeyDown("q")) // inject fake touch in editor
			{
				MyPtrInfo pt = new MyPtrInfo();
				pt.actionID = -1;
				pt.origPos = new Vector3(50, 200, 0);
				pt.devicePos = new Vector3(50, 200, 0); 
				pt.inputDelta = Vector3.zero;
				
				m_trackedTouches.Add(pt);
			}
			if(Input.GetKeyUp("q")) // inject fake touch in editor
			{
				foreach(MyPtrInfo touch in m_trackedTouches)
				{
					if(touch.actionID == -1)
					{
						m_trackedTouches.Remove(touch);
						break;
					}
				}
			}

		}

		// did we lose any fingers from view (UI deactivation etc)?

		// have to do this check here because of the order of execution for UIManager and this
		if(PopupsManager.instance.isPopupActive)
		{
			m_trackedTouches.Clear();
			targetPos = originalPos; // reset prev touch offsets as they do not appear to terminate props (bullet points etc etc)
		}

		// A frame with tracked touches but no input event means the fingers were lost without a
		// release, so they are dropped.
		if(m_trackedTouches.Count > 0 && !receivedEvent)
		{
			m_trackedTouches.Clear();
		}
		// OnInput sets this again during the next frame's input, before the next Update.
		receivedEvent = false; // flag is only enabled for intra-frame use
		
		// gesture T-initializer..
		// if I am the only finger on screen record my press event property and settle timer to show not having moved at all
		if (m_trackedTouches.Count == 1)
		{
			MyPtrInfo ptr0 = (MyPtrInfo)m_trackedTouches[0];
			// A single finger held for 0.04 to 0.08 seconds that moved less than 5 pixels is
			// pushed straight to the end of the window.
			if (m_primaryTimer > 0.04f && m_primaryTimer < MAGIC_TIME) 
			{
				if((ptr0.devicePos - ptr0.origPos).sqrMagnitude < 25.0f) 
				{
					m_primaryTimer = MAGIC_TIME; m_secondaryTimer = 0; 
				}
			}
			
			// Fires only on the frame that crosses MAGIC_TIME, saving the press start and current
			// point and opening the secondary window.
			if (m_primaryTimer < MAGIC_TIME && m_primaryTimer + Time.deltaTime > MAGIC_TIME) 
			{
				m_p_pos = ptr0.origPos;
				m_p_tgt = ptr0.devicePos;
				m_secondaryTimer = MAGIC_TIME;
			}
			m_primaryTimer += Time.deltaTime;
		}
		else
		{
			m_primaryTimer = 0;
		}
		
		// timer counting down every frame here (always) - cleared (to above value) when new primary makes its way here below
		// jesture manager will event the action pair later down the update loop
		m_secondaryTimer -= Time.deltaTime;
		
		if(m_secondaryTimer < 0) m_secondaryTimer = 0;
		
		m_delayAfterReleaseTimer -= Time.deltaTime;
		if(m_delayAfterReleaseTimer < 0) m_delayAfterReleaseTimer = 0;
		
		
		// we have to recognize different jestures!

		if(TutorialManager.gesturesEnabled && HUD_ControlsEventsHandling.m_gesturesEnabled)
		{
			CheckJestureEvents();
		}
	}
	
	private void CheckJestureEvents()
	{
		// follow zoom/rotate google-ish jestures when I have two fingers in game view
		if(m_trackedTouches.Count == 2)
		{
			// we'll use orig values for zoom cache update in jesture handler
			m_jestureTimer += Time.deltaTime;
			
			MyPtrInfo ptr0, ptr1;
			
			ptr0 =(MyPtrInfo)m_trackedTouches[0];
			ptr1 =(MyPtrInfo)m_trackedTouches[1];
			
			delta_zoom = (ptr0.devicePos - ptr1.devicePos).magnitude - (ptr0.origPos - ptr1.origPos).magnitude;
			delta_avg = (ptr0.devicePos + ptr1.devicePos - (ptr0.origPos + ptr1.origPos))/2.0f;
			
			// At least m_minDelayBetweenJestures seconds must pass between two gestures; a press
			// or release sets the timer to that value so the next check may fire at once.
			if(m_jestureTimer >= m_minDelayBetweenJestures)
			{
				// Zoom needs the two fingers to move in opposite x directions, or one to stay
				// still in x; otherwise a large shared shift counts as a slide.
				if(Mathf.Abs(delta_zoom) > m_zoomThreshold && ((ptr0.devicePos.x-ptr0.origPos.x) * (ptr1.devicePos.x - ptr1.origPos.x) <= 0))
				{
					// zoom triggered
					SendMessage("OnZoomJesture", delta_zoom, SendMessageOptions.DontRequireReceiver);
					
					m_jestureTimer = 0;
					
					MyPtrInfo tmp;
					tmp = (MyPtrInfo)m_trackedTouches[0];
					// Rebasing the start points makes the next gesture measure only new movement.
					tmp.origPos = ptr0.devicePos;
					m_trackedTouches[0] = tmp;
					
					tmp = (MyPtrInfo)m_trackedTouches[1];
					tmp.origPos = ptr1.devicePos;
					m_trackedTouches[1] = tmp;
				}
				else if(delta_avg.sqrMagnitude > m_twoFingerSlideThreshold*m_twoFingerSlideThreshold)
				{
					// weapon slide action via two fingers
					SendMessage("OnTwoFingerSlideJesture", delta_avg, SendMessageOptions.DontRequireReceiver);
					
					m_jestureTimer = 0;
					
					MyPtrInfo tmp;
					tmp = (MyPtrInfo)m_trackedTouches[0];
					tmp.origPos = ptr0.devicePos;
					m_trackedTouches[0] = tmp;
					
					tmp = (MyPtrInfo)m_trackedTouches[1];
					tmp.origPos = ptr1.devicePos;
					m_trackedTouches[1] = tmp;
				}
			}
		}
	}
	
	public void OnInput(POINTER_INFO ptr)
	{
		receivedEvent = true;

		int i;
		bool isKnownTouch;
		int j;
		
		switch(ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.PRESS:
				if(ptr.targetObj == null) // not engaging a control button
				{
					// A second press within the same frame cancels aim tracking, so two fingers
					// landing together do not steer the aim.
					if(timeSinceLastTouch == Time.time)
					{
						currentTrackingId = -1;
						if(Debug.isDebugBuild) Debug.Log("***Step RESET***");
					}
					else
					if( (Input.touchCount > 1 && targetActionID != -1) || 
					   (Input.touchCount == 1))
					{
						currentTrackingId = ptr.actionID;
						originalPos = targetPos = ptr.devicePos;
						timeSinceLastTouch = Time.time;
					}

					m_trackedTouches.Add(MyPtrInfo.CreateFrom(ptr));

					m_primaryTimer = m_secondaryTimer = 0f;
					m_jestureTimer = m_minDelayBetweenJestures;

					if(m_trackedTouches.Count == 1)
					{
						dbg_p_ticks = 0;
						dbg_p_time = 0f;
					}
				}
				else
				{
					// A control press made while fingers are down and no aim finger is tracked is
					// ignored.
					if(Input.touchCount > 1 && currentTrackingId == -1)
					{
						return;
					}
					targetActionID = ptr.actionID;
				}

				break;
			
			case POINTER_INFO.INPUT_EVENT.NO_CHANGE:
			case POINTER_INFO.INPUT_EVENT.MOVE:
			case POINTER_INFO.INPUT_EVENT.DRAG:
				
				if(currentTrackingId == ptr.actionID)
				{
					Debug.Log("*** event = " + ptr.evt + "ptr.actionID = " + ptr.actionID + "count = " + Input.touchCount);
					// The previous target becomes the origin, so the aim delta covers one event;
					// NO_CHANGE then makes it zero.
					originalPos = targetPos;
					if(ptr.evt!=POINTER_INFO.INPUT_EVENT.NO_CHANGE)
					{
						targetPos = ptr.devicePos;
					}
				}
				
				if(m_trackedTouches.Count == 1)
				{
					dbg_p_ticks+=1;
					dbg_p_time += Time.deltaTime;
				}
				
				// update finger that was dragged
				for(i=0; i<m_trackedTouches.Count; i++)
				{
					if(((MyPtrInfo)m_trackedTouches[i]).actionID == ptr.actionID)
					{
						((MyPtrInfo)m_trackedTouches[i]).UpdateFrom(ptr);
						break;
					}
				}
				
				break;
			
			case POINTER_INFO.INPUT_EVENT.RELEASE:
				
			case POINTER_INFO.INPUT_EVENT.TAP:
			case POINTER_INFO.INPUT_EVENT.MOVE_OFF:
			case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
				{
					if(targetActionID == ptr.actionID)
						targetActionID = -1;

					if(currentTrackingId == ptr.actionID)
					{
						originalPos = targetPos = ptr.devicePos;
						currentTrackingId = -1;
					}

					isKnownTouch = false;

					for(i=0; i<m_trackedTouches.Count; i++)
					{
						if(((MyPtrInfo)m_trackedTouches[i]).actionID == ptr.actionID)
						{
							// Releases for fingers not tracked here are skipped below.
							isKnownTouch = true; // ignore unknown actions
						}
					}

					if(isKnownTouch)
					{

						// gesture T-!
						if(m_trackedTouches.Count == 1 && m_primaryTimer < MAGIC_TIME) 
						{
							m_p_pos = ((MyPtrInfo)m_trackedTouches[0]).origPos;
							m_p_tgt = ((MyPtrInfo)m_trackedTouches[0]).devicePos;
							m_secondaryTimer = MAGIC_TIME;
						}

						m_primaryTimer = 0;
						m_jestureTimer = m_minDelayBetweenJestures;
						
						if(m_trackedTouches.Count == 2)
						{
							// e.g. prevent shooting immediately after releasing two fingers (by releasing one of the fingers gun started firing)
							m_delayAfterReleaseTimer = DELAY_AFTER_RELEASE;
						}
						
						// remove finger we just released
						foreach(MyPtrInfo touch in m_trackedTouches)
						{
							if(touch.actionID == ptr.actionID)
							{
								m_trackedTouches.Remove(touch);
								break;
							}
						}
						
						// propagate info on the remaining fingers in case opposite event is missed (e.g. in case of huge slides and shaking lag)
						for(j=0; j<m_trackedTouches.Count; j++)
						{
							// The released finger was removed above, so this search never matches.
							if(((MyPtrInfo)m_trackedTouches[j]).actionID == ptr.actionID)
							{
								((MyPtrInfo)m_trackedTouches[j]).UpdateFrom(ptr);
								break;
							}
						}
					}
					break;
				}
		}
	}
};
