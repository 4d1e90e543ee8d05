/*
 * Confirmation popup: Yes closes it and sends InstantLose to GameplayManager, and No returns to
 * the pause menu.
 */
using UnityEngine;

public class PopupYesNo : PopupBase
{
    public GameObject m_pauseMenu;

    protected override void Start()
    {
        base.Start();
        Build();
    }

    void Build()
    {
        // Post-increment hands GetStringFromParams indices 0 to 3 in order: title, message, yes
        // label, no label.
        int index = 0;
        Utils.InitSpriteText(transform, "base/title", GetStringFromParams(index++, "forfeit_title"), true);
        Utils.InitSpriteText(transform, "message", GetStringFromParams(index++, "forfeit_message"));

        Utils.InitSpriteText(transform, "buttonYes/text", GetStringFromParams(index++, "btn_yes"));
        Utils.InitSpriteText(transform, "buttonNo/text", GetStringFromParams(index++, "btn_no"));
    }

    void Action()
    {
        // Closes without setting the next menu, then reports the loss.
        base.Close();
        GameplayManager.m_Instance.ProcessGameEvent( GameplayManager.GameEvent.InstantLose );
    }

    protected override void Close()
    {
        base.Close();
        m_nextMenu = m_pauseMenu;
    }
}
