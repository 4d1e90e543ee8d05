using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// Helpers shared by the scripts: transform search, skinned outfit binding, EZ GUI texts and the
/// floating HUD messages placed over world positions.
/// </summary>
public static class Utils
{
	/// <summary>
	/// Depth-first search of root and everything under it by object name; null when absent.
	/// </summary>
	public static Transform FindTransform(Transform root, string name)
	{
		if (root.name == name)
			return root;
		for (int i = 0; i < root.GetChildCount(); i++)
		{
			Transform found = FindTransform(root.GetChild(i), name);
			if (found != null)
				return found;
		}
		return null;
	}

	public static List<SkinnedMeshRenderer> GetSkinnedMeshes(GameObject content)
	{
		return new List<SkinnedMeshRenderer>(content.GetComponentsInChildren<SkinnedMeshRenderer>());
	}

	/// <summary>
	/// Points each bone of the content's skinned meshes at the bone of the same name under root, so
	/// the content follows root's skeleton. Bones root lacks stay as they are.
	/// </summary>
	public static void ReplaceBonesByRootBones(GameObject content, GameObject root)
	{
		foreach (SkinnedMeshRenderer mesh in content.GetComponentsInChildren<SkinnedMeshRenderer>())
		{
			Transform[] bones = mesh.bones;
			for (int i = 0; i < bones.Length; i++)
			{
				Transform bone = bones[i] != null ? FindTransform(root.transform, bones[i].name) : null;
				if (bone != null)
					bones[i] = bone;
			}
			mesh.bones = bones;
		}
	}

	public static void InitSpriteText(Transform transform, string path, string textId)
	{
		InitSpriteText(transform, path, textId, false);
	}

	/// <summary>
	/// Sets the SpriteText at the child path to the text of textId, upper-cased when asked.
	/// </summary>
	public static void InitSpriteText(Transform transform, string path, string textId, bool upperCase)
	{
		string text = TextManager.getString(textId);
		transform.FindChild(path).GetComponent<SpriteText>().Text = upperCase ? text.ToUpper() : text;
	}

	public static void SetCurrencyText(GameObject gameObject, int value)
	{
		SetCurrencyText(gameObject, value, 0);
	}

	/// <summary>
	/// Writes the amount into the group's SpriteText, right-aligned to at least the given width.
	/// </summary>
	public static void SetCurrencyText(GameObject gameObject, int value, int width)
	{
		gameObject.GetComponentInChildren<SpriteText>().Text = value.ToString().PadLeft(width);
	}

	public static void ShowEnemiesValue(Vector3 position, int score)
	{
		ShowMessageAtPoint(position, "+" + score, null, Color.white);
	}

	public static void ShowEnemiesValue(Vector3 position, float damage)
	{
		ShowMessageAtPoint(position, damage.ToString("0.#"), null, Color.red);
	}

	public static void ShowMessageAtPoint(Vector3 position, string messageText, string image)
	{
		ShowMessageAtPoint(position, messageText, image, Color.white);
	}

	/// <summary>
	/// Floats the text over a world position: projected with the main camera, placed in the HUD
	/// camera's space. Without a HUD there is nowhere to show it.
	/// </summary>
	static void ShowMessageAtPoint(Vector3 position, string messageText, string image, Color color)
	{
		if (HUD_MessageManager.Instance == null || HUD_ControlsEventsHandling.Instance == null)
			return;
		Vector3 screen = Camera.main.WorldToScreenPoint(position);
		Vector3 hud = HUD_ControlsEventsHandling.HudCamera.ScreenToWorldPoint(screen);
		HUD_MessageManager.Instance.AddMessageAtPoint(messageText, image, new Vector2(hud.x, hud.y), color);
	}

	/// <summary>
	/// The attribute's value, or defaultValue as text when the attribute is missing.
	/// </summary>
	public static string XmlAttrStr(XmlNode node, string name, object defaultValue)
	{
		XmlAttribute attribute = node.Attributes[name];
		if (attribute != null)
			return attribute.Value;
		return defaultValue != null ? defaultValue.ToString() : null;
	}
}
