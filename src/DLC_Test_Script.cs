/*
 * Debug screen that makes sure the DLC manager is initialized on start, then draws the manager's
 * debug GUI inside a screen-sized scroll view, with a button back to the main test scene.
 */
using UnityEngine;

public class DLC_Test_Script : MonoBehaviour
{
    void Start()
    {
        Debug.Log("DLC_Test_Script.Start");
        Const.InitDlcIfNeeded();
        scrollpos = new Vector2(0, 0);
        Debug.Log("DLC_Test_Script.Finished");
    }


    void OnGUI()
    {
        scrollpos = GUILayout.BeginScrollView(
            scrollpos,
            GUILayout.Width(Camera.main.pixelWidth),
            GUILayout.Height(Camera.main.pixelHeight)
        );

        if (GUILayout.Button("CLOSE"))
        {
            Application.LoadLevel("main_test_scene");
        }

        DLC_Manager.instance.DrawDebugGUI(1);

        GUILayout.EndScrollView();
    }

    private Vector2 scrollpos;
}
