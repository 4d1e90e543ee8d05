/*
 * Shows a player model holding an assault rifle and spinning it in place. Start creates the weapon
 * and parents it to the model's right-hand dummy. Update turns the object 36 degrees per second,
 * one full turn every 10 seconds.
 */
using UnityEngine;

[RequireComponent(typeof(PlayerModelBehaviour))]
public class PlayerHallOfFame : MonoBehaviour {
	private PlayerModelBehaviour m_model = null;
	
	// Use this for initialization
	void Start () 
	{
		m_model = GetComponent<PlayerModelBehaviour>();
		
		AttachWeapon("weapon_assault_rifle_01");
	}
	
	void AttachWeapon(string weaponName)
	{
		Transform hand = Utils.FindTransform(m_model.transform, "dummy_assault_right_hand");
		
		GameObject weapon = WeaponsHelper.createWeaponInstanceObject(weaponName);
		weapon.transform.parent = hand;
		weapon.transform.localPosition = Vector3.zero;
		weapon.transform.localRotation = Quaternion.identity;
	}
	
	// Update is called once per frame
	void Update () 
	{
		transform.Rotate(0.0f, 36.0f * Time.deltaTime, 0.0f);
	}
}
