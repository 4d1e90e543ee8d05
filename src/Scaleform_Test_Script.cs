/*
 * Registers a command callback on the required movie component in Awake; the "debug_menu" command
 * loads the main test scene, and any other command is only logged.
 */
using UnityEngine;

[RequireComponent(typeof(ScaleformMovie))]
public class Scaleform_Test_Script : MonoBehaviour
{
    private ScaleformMovie m_movie;
    private System.Object m_scaleformResult;

    void Awake()
    {
        m_movie = GetComponent<ScaleformMovie>();
        m_movie.CallbackDelegate = new ScaleformAPI.CallBack(OnScaleformCommand);
    }

    void OnScaleformCommand(string command, string args)
    {
        Debug.Log("OnScaleformCommand " + command + " " + args);
        switch (command)
        {
            case "debug_menu": Application.LoadLevel("main_test_scene"); break;
        }
    }
}
