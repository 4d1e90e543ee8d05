/*
 * Hint bubble that stays hidden until ShowHintPopup sets its text, shows its renderers and plays
 * the button's appearance animation. A tap on the button hides it again.
 */
using UnityEngine;

public class PopupSubtleHint : MonoBehaviour
{
    private SpriteText       messageText;
    private UIButton         button;
    private ManualAnimation  messageAnimation;

    void Awake()
    {
        messageText  = transform.Find("button/message").GetComponent<SpriteText>();
        button = transform.Find("button").GetComponent<UIButton>();

        // Driven by hand from Update with Realtime.deltaTime, not by the engine's own animation
        // clock.
        messageAnimation    = new ManualAnimation(button, "appearance");

        HideHintPopup();
    }
    
    // This method will be called every frame.
	void Update () 
    {

        messageAnimation.Update(Realtime.deltaTime);        
	}

    public void ShowHintPopup(string message)
    {
        button.renderer.enabled = true;
        messageText.renderer.enabled = true;

        messageText.Text = message;

        messageAnimation.Play();
    }

    public void HideHintPopup()
    {
        button.renderer.enabled = false;
        messageText.renderer.enabled = false;
        // Stops the button's Unity animation as well as hiding both renderers.
        button.animation.Stop();
    }

    public void HintButton_InputDelegate( ref POINTER_INFO ptr )
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
            HideHintPopup();
    }
}
