using UnityEngine;

/// <summary>
/// A weapon part (scope, clip, underbarrel...) mounted on a weapon's dummy. init, called once the
/// part hangs under the weapon, hands an underbarrel weapon (a part carrying its own
/// WeaponBehaviour) to the weapon as its secondary, and applies the part's parameter changes
/// ("name=value", names as in WeaponParameters.setParameter) to the weapon's current parameters.
/// </summary>
public class WeaponPartBehaviour : MonoBehaviour
{
	public string[] m_parameterChanges = new string[0];

	public void init()
	{
		WeaponBehaviour weapon = null;
		for (Transform t = transform.parent; t != null && weapon == null; t = t.parent)
		{
			weapon = t.GetComponent<WeaponBehaviour>();
		}
		if (weapon == null)
		{
			Debug.Log("WeaponPartBehaviour::init part \"" + name + "\" is not mounted on a weapon");
			return;
		}

		WeaponBehaviour partWeapon = GetComponent<WeaponBehaviour>();
		if (partWeapon != null)
		{
			weapon.setSecondaryWeapon(partWeapon);
		}

		if (m_parameterChanges.Length > 0)
		{
			WeaponParameters parameters = weapon.getCurrentParams;
			foreach (string change in m_parameterChanges)
			{
				int separator = change.IndexOf('=');
				if (separator <= 0 || !parameters.setParameter(change.Substring(0, separator).Trim(), change.Substring(separator + 1).Trim()))
				{
					Debug.Log("WeaponPartBehaviour::init unknown parameter change \"" + change + "\" on part \"" + name + "\"");
				}
			}
			// The clip is filled again at its new size.
			weapon.SetBulletsTotal(parameters.m_bulletsCount);
		}
	}
}
