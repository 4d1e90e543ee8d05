// Stand-in for the EZ GUI / SpriteManager 2 sprite and control API used by the game's scripts; not the library's code.
using System.Collections.Generic;
using UnityEngine;

public struct POINTER_INFO
{
    public enum INPUT_EVENT { NO_CHANGE, PRESS, RELEASE, TAP, MOVE, MOVE_OFF, RELEASE_OFF, DRAG }

    public INPUT_EVENT evt;
    public int actionID;
    public Vector3 devicePos;
    public Vector3 origPos;
    public Vector3 inputDelta;
    public IUIObject targetObj;
}

public delegate void EZInputDelegate(ref POINTER_INFO ptr);
public delegate void PointerInfoDelegate(POINTER_INFO ptr);

/// <summary>A control that pointer input can target (POINTER_INFO.targetObj).</summary>
public interface IUIObject { }

public interface ISpriteMesh
{
    void UpdateColors(Color color);
}

/// <summary>A named frame animation of a sprite; it plays GetFrameCount() frames at framerate frames a second.</summary>
public class UVAnimation
{
    public string name;
    public float framerate = 15f;
    public int frameCount;

    public int GetFrameCount() { return frameCount; }
}

public abstract class SpriteRoot : MonoBehaviour
{
    public float width;
    public float height;
    public Vector3 offset;
    public Color color = Color.white;
    public Camera renderCamera;
    public Rect uvRect;
    public int pixelWidth, pixelHeight;
    /// <summary>The vertex colour the sprite's mesh holds (spriteMesh.UpdateColors sets it).</summary>
    public Color meshColor = Color.white;
    bool m_hidden;

    // The sprite is drawn by a renderer on its object, as the library's sprites are.
    protected virtual void Awake()
    {
        if (GetComponent<Renderer>() == null) gameObject.AddComponent<Renderer>();
    }

    public Camera RenderCamera { get { return renderCamera; } set { renderCamera = value; } }
    public ISpriteMesh spriteMesh { get { return new SpriteMesh(this); } }

    public void Hide(bool tf)
    {
        m_hidden = tf;
        if (renderer != null) renderer.enabled = !tf;
    }

    public bool IsHidden() { return m_hidden; }

    public void SetColor(Color c)
    {
        color = c;
        meshColor = c;
    }

    public void SetOffset(Vector3 o) { offset = o; }
    public void SetPixelDimensions(int w, int h) { pixelWidth = w; pixelHeight = h; }
    public void SetSize(float w, float h) { width = w; height = h; }
    public void SetUVs(Rect uv) { uvRect = uv; }

    class SpriteMesh : ISpriteMesh
    {
        readonly SpriteRoot m_owner;
        public SpriteMesh(SpriteRoot owner) { m_owner = owner; }
        public void UpdateColors(Color c) { m_owner.meshColor = c; }
    }
}

public abstract class SpriteBase : SpriteRoot { }

public class SimpleSprite : SpriteBase { }

public abstract class AutoSpriteBase : SpriteBase
{
    public UVAnimation[] animations = new UVAnimation[0];
    UVAnimation m_playing;
    float m_animTime;

    public UVAnimation GetAnim(string name)
    {
        foreach (UVAnimation a in animations)
            if (a.name == name) return a;
        return null;
    }

    public void PlayAnim(UVAnimation anim)
    {
        m_playing = anim;
        m_animTime = 0f;
    }

    public void PlayAnim(int index) { PlayAnim(animations[index]); }
    public void StopAnim() { m_playing = null; }
    public bool IsAnimating() { return m_playing != null; }

    protected virtual void Update()
    {
        if (m_playing == null) return;
        m_animTime += Time.deltaTime;
        if (m_playing.framerate <= 0f || m_animTime * m_playing.framerate >= m_playing.GetFrameCount())
            m_playing = null;
    }
}

public class PackedSprite : AutoSpriteBase { }

public class Sprite : AutoSpriteBase { }

/// <summary>
/// A control: pointer input goes to its input delegate and, on whenToInvoke, to methodToInvoke of
/// scriptWithMethodToInvoke (set as a designer sets it).
/// </summary>
public abstract class AutoSpriteControlBase : AutoSpriteBase, IUIObject
{
    public MonoBehaviour scriptWithMethodToInvoke;
    public string methodToInvoke = "";
    public POINTER_INFO.INPUT_EVENT whenToInvoke = POINTER_INFO.INPUT_EVENT.TAP;
    public float delay;
    EZInputDelegate m_inputDelegate;

    public void SetInputDelegate(EZInputDelegate del) { m_inputDelegate = del; }

    public virtual void OnInput(ref POINTER_INFO ptr)
    {
        if (m_inputDelegate != null) m_inputDelegate(ref ptr);
        if (ptr.evt != whenToInvoke || scriptWithMethodToInvoke == null || string.IsNullOrEmpty(methodToInvoke)) return;
        if (delay > 0f) scriptWithMethodToInvoke.Invoke(methodToInvoke, delay);
        else scriptWithMethodToInvoke.SendMessage(methodToInvoke);
    }
}

public class UIButton : AutoSpriteControlBase
{
    public enum CONTROL_STATE { NORMAL, DISABLED }

    CONTROL_STATE m_state = CONTROL_STATE.NORMAL;

    public CONTROL_STATE controlState { get { return m_state; } }
    public void SetControlState(CONTROL_STATE s) { m_state = s; }

    // A disabled button takes no input.
    public override void OnInput(ref POINTER_INFO ptr)
    {
        if (m_state != CONTROL_STATE.DISABLED) base.OnInput(ref ptr);
    }
}

public class UIStateToggleBtn : AutoSpriteControlBase
{
    int m_state;

    public int StateNum { get { return m_state; } }
    public void SetState(int s) { m_state = s; }
}

public class UIProgressBar : AutoSpriteControlBase
{
    float m_value;

    public float Value { get { return m_value; } set { m_value = value; } }
}

public class SpriteText : MonoBehaviour
{
    public Color color = Color.white;
    string m_text = "";

    void Awake()
    {
        if (GetComponent<Renderer>() == null) gameObject.AddComponent<Renderer>();
    }

    /// <summary>Each change of the text is printed as a "hud" line: "OBJECT: text".</summary>
    public string Text
    {
        get { return m_text; }
        set
        {
            if (value == m_text) return;
            m_text = value;
            Engine.Print("hud", gameObject.name + ": " + value);
        }
    }

    public void Hide(bool tf)
    {
        if (renderer != null) renderer.enabled = !tf;
    }

    public void SetColor(Color c) { color = c; }
}

public class EZScreenPlacement : MonoBehaviour
{
    public Camera RenderCamera;
}

/// <summary>
/// Sends pointer events to its listeners: each frame the touches of Input (fingers that touch no
/// control), and the events EZInput.Raise gives a control.
/// </summary>
public class UIManager : MonoBehaviour
{
    List<PointerInfoDelegate> m_listeners = new List<PointerInfoDelegate>();
    // fingers down: where each went down and where it was last seen
    Dictionary<int, Vector3> m_origin = new Dictionary<int, Vector3>();
    Dictionary<int, Vector3> m_last = new Dictionary<int, Vector3>();

    public void AddMouseTouchPtrListener(PointerInfoDelegate del) { m_listeners.Add(del); }

    public void DispatchPointer(POINTER_INFO ptr)
    {
        foreach (PointerInfoDelegate d in m_listeners.ToArray()) d(ptr);
    }

    void Update()
    {
        List<int> seen = new List<int>();
        foreach (Touch t in Input.touches)
        {
            int id = t.fingerId;
            Vector3 pos = new Vector3(t.position.x, t.position.y, 0f);
            if (t.phase == TouchPhase.Began || !m_origin.ContainsKey(id))
            {
                m_origin[id] = pos;
                m_last[id] = pos;
            }
            POINTER_INFO ptr = new POINTER_INFO();
            ptr.actionID = id;
            ptr.devicePos = pos;
            ptr.origPos = m_origin[id];
            ptr.inputDelta = pos - m_last[id];
            if (t.phase == TouchPhase.Began) ptr.evt = POINTER_INFO.INPUT_EVENT.PRESS;
            else if (t.phase == TouchPhase.Ended) ptr.evt = POINTER_INFO.INPUT_EVENT.RELEASE;
            else if (t.phase == TouchPhase.Moved) ptr.evt = POINTER_INFO.INPUT_EVENT.DRAG;
            else ptr.evt = POINTER_INFO.INPUT_EVENT.NO_CHANGE;
            m_last[id] = pos;
            if (t.phase == TouchPhase.Ended) { m_origin.Remove(id); m_last.Remove(id); }
            seen.Add(id);
            DispatchPointer(ptr);
        }
        // A finger that is down and reported no change this frame holds still.
        foreach (int id in new List<int>(m_origin.Keys))
        {
            if (seen.Contains(id)) continue;
            POINTER_INFO ptr = new POINTER_INFO();
            ptr.evt = POINTER_INFO.INPUT_EVENT.NO_CHANGE;
            ptr.actionID = id;
            ptr.devicePos = m_last[id];
            ptr.origPos = m_origin[id];
            ptr.inputDelta = Vector3.zero;
            DispatchPointer(ptr);
        }
    }
}

/// <summary>Hook of the start: drives an EZ GUI control by the name of its GameObject.</summary>
public static class EZInput
{
    /// <summary>The actionID of the pointer that EZInput.Raise uses (touch fingers use their fingerId).</summary>
    public const int PointerId = 100;

    /// <summary>
    /// Gives evt to the active, enabled, shown control named controlName (a GameObject.Find name or path):
    /// its input delegate and invoke method, then the UIManager listeners. False if there is none.
    /// </summary>
    public static bool Raise(string controlName, POINTER_INFO.INPUT_EVENT evt)
    {
        GameObject go = GameObject.Find(controlName);
        if (go == null) return false;
        AutoSpriteControlBase control = go.GetComponent<AutoSpriteControlBase>();
        if (control == null || !control.enabled || control.IsHidden()) return false;
        POINTER_INFO ptr = new POINTER_INFO();
        ptr.evt = evt;
        ptr.actionID = PointerId;
        ptr.targetObj = control;
        if (control.RenderCamera != null) ptr.devicePos = control.RenderCamera.WorldToScreenPoint(control.transform.position);
        ptr.origPos = ptr.devicePos;
        control.OnInput(ref ptr);
        UIManager manager = Object.FindObjectOfType(typeof(UIManager)) as UIManager;
        if (manager != null) manager.DispatchPointer(ptr);
        return true;
    }
}
