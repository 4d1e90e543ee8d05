/*
 * Lists every configured weapon as a button; choosing one stores its ID in
 * Weapon_Test_script.WeaponID before loading the single-weapon scene, which reads that static in
 * Start.
 */
using UnityEngine;

public class Weapons_Test_Script : MonoBehaviour
{
    void OnGUI()
    {
        if (GUILayout.Button("\nCLOSE\n"))
        {
            Application.LoadLevel("main_test_scene");
        }

        m_scrollpos = GUILayout.BeginScrollView(m_scrollpos, GUILayout.Width(Camera.main.pixelWidth), GUILayout.Height(Camera.main.pixelHeight - 50.0f));

        foreach (CfgWeaponItem weapon in Config.weaponsCollection.Items)
        {
            if (GUILayout.Button("\n" + weapon.ID + "\n"))
            {
                Weapon_Test_script.WeaponID = weapon.ID;
                Application.LoadLevel("weapon_test_scene");
            }
        }

        GUILayout.EndScrollView();
    }


    private Vector2 m_scrollpos = new Vector2(0, 0);
}
