/*
 * Loads the intro scene as soon as it starts.
 */
using UnityEngine;

public class Ignition : MonoBehaviour 
{
    void Start()
    {
		Application.LoadLevel("intro");
    }
}
