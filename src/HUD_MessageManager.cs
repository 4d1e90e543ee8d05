/*
 * Shows text messages on the HUD in three priority lanes plus a critical line, a recap line and
 * short-lived floating labels. Each lane keeps a FIFO queue whose head is shown on its own
 * SpriteText. Update counts down the head's duration, advances the queue when it expires, and
 * hides the lane's text when the queue empties. Floating labels are cloned from a hidden template.
 * They rise every frame and are dropped from the list once Unity destroys them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HUD_MessageManager : MonoBehaviour 
{
	/// <summary>
	/// Display times in seconds that the two-argument AddMessage gives to each lane.
	/// </summary>
	public const float MESSAGE_HIGH_PRIORITY_DURATION   = 4.0f;
	public const float MESSAGE_MEDIUM_PRIORITY_DURATION = 3.0f;
	public const float MESSAGE_LOW_PRIORITY_DURATION    = 2.0f;

	/// <summary>
	/// RGBA colours: pure red for high, orange for medium and white for low priority.
	/// </summary>
	public readonly static Color MESSAGE_COLOR_HIGH_PRIORITY    = new Color(1f, 0f, 0f, 1f);
	public readonly static Color MESSAGE_COLOR_MEDIUM_PRIORITY  = new Color(1f, 0.607f, 0f, 1f);
	public readonly static Color MESSAGE_COLOR_LOW_PRIORITY     = new Color(1f, 1f, 1f, 1f);

	/// <summary>
	/// Set in Awake, so Instance is null until an instance has woken; with several instances the
	/// last one to wake wins.
	/// </summary>
	private static HUD_MessageManager m_Instance;

	public static HUD_MessageManager Instance
	{
		get { return m_Instance; }
	}

	/// <summary>
	/// The duration is counted down in place while the record sits at the head of its queue, so it
	/// holds the remaining time rather than the original length.
	/// </summary>
	private class MessageRecord
	{
		public MessageRecord(string msgText, float msgDur, bool msgFlashing, Color msgColor)
		{
			text = msgText;
			duration = msgDur;
			flashing = msgFlashing;
			color = msgColor;
		}

		public string text;
		public float duration;
		public bool flashing;
		public Color color;
	}

	/// <summary>
	/// Floating-label clones created by AddMessageAtPoint; entries become null once Destroy removes
	/// them.
	/// </summary>
	private List<GameObject> messageList = new List<GameObject>();
	private SpriteText m_messageCritText;
	private SpriteText m_messageVeryHighText;
	private SpriteText m_messageHighText;
	private SpriteText m_messageMediumText;
	private SpriteText m_messageLowText;
	/// <summary>
	/// Each queue's head is the message currently shown on the matching lane's SpriteText.
	/// </summary>
	private Queue<MessageRecord> m_messagesHighPriority		 = new Queue<MessageRecord>();
	private Queue<MessageRecord> m_messagesMediumPriority   = new Queue<MessageRecord>();
	private Queue<MessageRecord> m_messagesLowPriority      = new Queue<MessageRecord>();
	private GameObject m_messageSample;
		
	/// <summary>
	/// Requires children named messageVeryHigh, messageHigh, messageMedium, messageLow, messageCrit
	/// and messageEffect under this transform. The crit, recap and template renderers start hidden.
	/// </summary>
	void Awake()
	{		
		m_messageVeryHighText = (SpriteText)transform.FindChild("messageVeryHigh").GetComponent(typeof(SpriteText));
		m_messageHighText = (SpriteText)transform.FindChild("messageHigh").GetComponent(typeof(SpriteText));
		m_messageMediumText = (SpriteText)transform.FindChild("messageMedium").GetComponent(typeof(SpriteText));
		m_messageLowText = (SpriteText)transform.FindChild("messageLow").GetComponent(typeof(SpriteText));
		m_messageCritText = (SpriteText)transform.FindChild("messageCrit").GetComponent(typeof(SpriteText));
		
		m_messageCritText.renderer.enabled = false;
		m_messageSample = transform.FindChild("messageEffect").gameObject;
		m_messageSample.renderer.enabled = false;
		
		m_messageVeryHighText.renderer.enabled = false;
		
		m_Instance = this;
	}

	void Update ()
	{	
		// Only the high lane passes fastHide false, so high messages always run their full
		// duration even when others are waiting.
		UpdateMessages(m_messagesHighPriority, m_messageHighText, false);
		UpdateMessages(m_messagesMediumPriority, m_messageMediumText, true);
		UpdateMessages(m_messagesLowPriority, m_messageLowText, true);
		
		UpdatePointedMessages();
	}
	
	/// <summary>
	/// When several messages wait on a fastHide lane, the head is cut short as soon as its
	/// animation stops. For example, with a 3 s medium message, a second one queued and a 1 s
	/// animation, the first is dequeued after about 1 s.
	/// </summary>
	private void UpdateMessages(Queue<MessageRecord> messages, SpriteText spriteText, bool fastHide)
	{
		float deltaTime = Time.deltaTime;
		
		if (messages.Count > 0)
		{
			MessageRecord record = messages.Peek();
			record.duration -= deltaTime;
			
			// If record expired or user requires faster flush of messages (more than one message waiting for display)
			if (record.duration <= 0 || (fastHide && !spriteText.animation.isPlaying && messages.Count > 1) )
			{
				messages.Dequeue();
				// Shows the next record or, when none is left, hides the text and stops its
				// animation.
				RefreshMessage(messages, spriteText);
			}
			else
			{
				// Flashing records restart the messageFlashing animation whenever it is not
				// playing, so it loops until the record leaves.
				if (record.flashing && !spriteText.animation.isPlaying)
				{
					spriteText.animation.Play("messageFlashing");
				}
			}
		}
		else
		{
			spriteText.renderer.enabled = false;
		}
	}
	
	/// <summary>
	/// Stop before Play restarts the lane's animation from the start for each new head.
	/// </summary>
	private void RefreshMessage(Queue<MessageRecord> messages, SpriteText spriteText)
	{
		if (messages.Count > 0)
		{
			MessageRecord msgRecord = messages.Peek();
			
			spriteText.Text = msgRecord.text;
			spriteText.animation.Stop();
			spriteText.animation.Play();
			spriteText.renderer.enabled = true;
			spriteText.SetColor(msgRecord.color);
		}
		else
		{
			spriteText.renderer.enabled = false;
			spriteText.animation.Stop();
		}
	}
	
	private void AddHighPriorityMessage(string text, float duration, bool flashing, Color color)
	{
		m_messagesHighPriority.Enqueue(new MessageRecord(text, duration, flashing, color));
		// A count of 1 means the queue was empty, so the new record is shown at once. Otherwise it
		// waits until UpdateMessages dequeues the ones ahead of it.
		if (m_messagesHighPriority.Count == 1)
		{
			RefreshMessage(m_messagesHighPriority, m_messageHighText);
		}
	}

	private void AddMediumPriorityMessage(string text, float duration, bool flashing, Color color)
	{
		m_messagesMediumPriority.Enqueue(new MessageRecord(text, duration, flashing, color));
		if (m_messagesMediumPriority.Count == 1)
		{
			RefreshMessage(m_messagesMediumPriority, m_messageMediumText);
		}
	}
	
	private void AddLowPriorityMessage(string text, float duration, bool flashing, Color color)
	{
		m_messagesLowPriority.Enqueue(new MessageRecord(text, duration, flashing, color));
		if (m_messagesLowPriority.Count == 1)
		{
			RefreshMessage(m_messagesLowPriority, m_messageLowText);
		}

	}
		
	public void ShowCritMessage(string text)
	{
		m_messageCritText.Text = text;
		m_messageCritText.renderer.enabled = true;
	}
	
	/// <summary>
	/// The duration is truncated toward zero for display, so 4.9 shows as "4".
	/// </summary>
	public void ShowCritMessage(string text, float duration)
	{
		m_messageCritText.Text = text + " " + (int)duration;
		m_messageCritText.renderer.enabled = true;
	}
	
	public void HideCritMessage()
	{
		m_messageCritText.renderer.enabled = false;
	}
	
	public void ShowRecapMessage (string text, Color color)
	{
		m_messageVeryHighText.Text = text;
		m_messageVeryHighText.SetColor(color);
		m_messageVeryHighText.renderer.enabled = true;
	}
	
	public void HideRecapMessage ()
	{
		m_messageVeryHighText.renderer.enabled = false;
	}
	
	/// <summary>
	/// Importance 0 goes to the low lane and 1 to the medium lane. Every other value, including
	/// negative ones, goes to the high lane.
	/// </summary>
	public void AddMessage(string text, int importance)
	{
		switch (importance)
		{
			case 0:
				AddLowPriorityMessage(text, MESSAGE_LOW_PRIORITY_DURATION, false, MESSAGE_COLOR_LOW_PRIORITY);
				break;
			case 1:
				AddMediumPriorityMessage(text, MESSAGE_MEDIUM_PRIORITY_DURATION, false, MESSAGE_COLOR_MEDIUM_PRIORITY);
				break;
			default:
				AddHighPriorityMessage(text, MESSAGE_HIGH_PRIORITY_DURATION, false, MESSAGE_COLOR_HIGH_PRIORITY);
				break;
		}
	}
	
	public void AddMessage(string text, int importance, float duration, bool flashing)
	{
		switch (importance)
		{
			case 0:
				AddLowPriorityMessage(text, duration, flashing, MESSAGE_COLOR_LOW_PRIORITY);
				break;
			case 1:
				AddMediumPriorityMessage(text, duration, flashing, MESSAGE_COLOR_MEDIUM_PRIORITY);
				break;
			default:
				AddHighPriorityMessage(text, duration, flashing, MESSAGE_COLOR_HIGH_PRIORITY);
				break;
		}
	}
	
	public void AddMessage(string text, int importance, float duration, bool flashing, Color color)
	{
		switch (importance)
		{
			case 0:
				AddLowPriorityMessage(text, duration, flashing, color);
				break;
			case 1:
				AddMediumPriorityMessage(text, duration, flashing, color);
				break;
			default:
				AddHighPriorityMessage(text, duration, flashing, color);
				break;
		}
	}
	
	/// <summary>
	/// Both shorter overloads end in the four-argument version with no image; this one uses white
	/// text.
	/// </summary>
	public void AddMessageAtPoint(string text, Vector2 pos)
	{
		AddMessageAtPoint(text, pos, Color.white);
	}
	
	public void AddMessageAtPoint(string text, Vector2 pos, Color color)
	{
		AddMessageAtPoint(text, null, pos, color);
	}
	
	/// <summary>
	/// Does nothing when the template is missing. The clone keeps the template's z and takes x and
	/// y from pos.
	/// </summary>
	public void AddMessageAtPoint(string text, string img, Vector2 pos, Color color)
	{
		if (m_messageSample != null)
		{
			GameObject message = (GameObject)Instantiate(m_messageSample);
			message.transform.position = new Vector3(pos.x, pos.y, message.transform.position.z);
			SpriteText messageText = message.GetComponent<SpriteText>();
			if (messageText)
			{
				messageText.Text = text;
				messageText.SetColor(color);
				message.renderer.enabled = true;
			}
			
			if (img != null)
			{
				// img is a Resources path. The image sprite uses the whole texture and is sized to
				// its pixel width and height.
				Texture2D texture = Resources.Load(img) as Texture2D;
                if (texture != null)
                {
					
                    int imageWidth = texture.width;
                    int imageHeight = texture.height;
                    SimpleSprite imageSprite = message.transform.FindChild("image").GetComponent<SimpleSprite>();
                    imageSprite.renderer.material.mainTexture = texture;
                    imageSprite.SetUVs(new Rect(0, 0, 1, 1));
                    imageSprite.SetSize(imageWidth, imageHeight);
                    imageSprite.renderer.enabled = true;
                }
                else
				{
                    Debug.Log("HUD_MessageManager::AddMessageAtPoint Resource for image " + img + " not found");
				}
			}
			else
			{
                SimpleSprite imageSprite = message.transform.FindChild("image").GetComponent<SimpleSprite>();
                imageSprite.renderer.enabled = false;
			}
			
			// The clone lives 1.5 s and rises 1.5 units per frame meanwhile, so its travel depends
			// on frame rate.
			Destroy(message, 1.5f);
			
			messageList.Add(message);
		}
	}
	
	private void UpdatePointedMessages()
	{
		Vector3 currentMessagePosition = Vector3.zero;
		GameObject message = null;
		
		for (int iList = 0; iList < messageList.Count; iList++)
		{
			// A destroyed GameObject compares false through Unity's bool conversion, which is how
			// expired labels are detected.
			if (messageList[iList])
			{
				message = messageList[iList];
				
				currentMessagePosition = message.transform.position;
				currentMessagePosition.y += 1.5f;
				message.transform.position = currentMessagePosition;
			}
			else
			{
				// The next entry moves into this index, so it is visited next.
				messageList.RemoveAt(iList--);
			}
		}
	}
}
