using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A HUD control with the objects that belong to it (children of the control named by path): the
/// whole group is shown or hidden together, and the control is tinted while marked. Changes are
/// applied in Update.
/// </summary>
public class ControlGroup
{
	public static Color COLOR_ENABLED = new Color(1f, 1f, 1f, 1f);
	public static Color COLOR_MARKED = new Color(1f, 0.607f, 0f, 1f);

	MonoBehaviour m_control;
	List<GameObject> m_linked = new List<GameObject>();
	bool m_visible = true;
	bool m_marked;
	bool m_changed = true;

	public ControlGroup(MonoBehaviour control, string[] linkedObjects)
	{
		m_control = control;
		foreach (string path in linkedObjects)
		{
			m_linked.Add(control.transform.FindChild(path).gameObject);
		}
	}

	public bool Enabled()
	{
		return m_visible;
	}

	public void SetVisibility(bool enabled)
	{
		if (m_visible != enabled)
		{
			m_visible = enabled;
			m_changed = true;
		}
	}

	public void SetMarked(bool marked)
	{
		if (m_marked != marked)
		{
			m_marked = marked;
			m_changed = true;
		}
	}

	public void Update()
	{
		if (!m_changed)
			return;
		m_changed = false;

		Show(m_control, m_visible);
		SpriteRoot sprite = m_control as SpriteRoot;
		if (sprite != null)
			sprite.SetColor(m_marked ? COLOR_MARKED : COLOR_ENABLED);
		foreach (GameObject linked in m_linked)
		{
			Component part = linked.GetComponent<SpriteRoot>();
			if (part == null)
				part = linked.GetComponent<SpriteText>();
			Show(part != null ? part : linked.transform, m_visible);
		}
	}

	static void Show(Component part, bool visible)
	{
		SpriteRoot sprite = part as SpriteRoot;
		SpriteText text = part as SpriteText;
		if (sprite != null)
			sprite.Hide(!visible);
		else if (text != null)
			text.Hide(!visible);
		else if (part.renderer != null)
			part.renderer.enabled = visible;
	}
}
