/*
 * Shows the weapon whose ID the weapons list stored in the static WeaponID, placed at the origin.
 * With no ID set, or on any click or touch, it goes back to the weapons list scene.
 */
using UnityEngine;

public class Weapon_Test_script : MonoBehaviour
{
    public static string WeaponID;

    void Start()
    {
        if (WeaponID == null)
        {
            Application.LoadLevel("weapons_test_scene");
            return;
        }

        LoadWeapon();
    }

    void LoadWeapon()
    {
        GameObject go = WeaponsHelper.createWeaponInstanceObject(WeaponID);
        go.transform.position = Vector3.zero;
    }

    void Update()
    {
        if (Input.GetMouseButton(0) || Input.touchCount > 0)
        {
            Application.LoadLevel("weapons_test_scene");
        }
    }
}
