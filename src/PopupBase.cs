using System.Collections;
using UnityEngine;

/// <summary>
/// Base of the popups PopupsManager runs. param is what the popup was opened with; a popup that
/// closes may name the popup to open next (m_nextMenu, with m_nextParam), which opens once the
/// closed one is gone, so subclasses may set it after calling Close. Parameter lists are plain
/// lists built with PushParamsToList.
/// </summary>
public class PopupBase : MonoBehaviour
{
	public object param;
	public GameObject m_nextMenu;
	public object m_nextParam;

	bool m_closed;

	// Hooks for the popups; the base has nothing to set up or update.
	protected virtual void Awake() { }

	protected virtual void Start() { }

	protected virtual void Update() { }

	protected virtual void Close()
	{
		m_closed = true;
		PopupsManager.instance.ClosePopup(gameObject);
	}

	void OnDestroy()
	{
		if (m_closed && m_nextMenu != null)
		{
			PopupsManager.instance.RunModalPopup(m_nextMenu, m_nextParam);
		}
	}

	protected object PushParamsToList(params object[] values)
	{
		return new ArrayList(values);
	}

	/// <summary>
	/// The list's entry at index; null when there is none.
	/// </summary>
	protected object PopParamsFromList(object list, int index)
	{
		IList values = list as IList;
		return values != null && index < values.Count ? values[index] : null;
	}

	/// <summary>
	/// The text id at index of the popup's parameter list, or defaultTextId when it has none there.
	/// </summary>
	protected string GetStringFromParams(int index, string defaultTextId)
	{
		string textId = PopParamsFromList(param, index) as string;
		return textId ?? defaultTextId;
	}
}
