/*
 * Scene component whose only state is a private half-unit size vector.
 */
using UnityEngine;

public class DropPoint : MonoBehaviour 
{
	private Vector3 m_gizmoSize = new Vector3(0.5f, 0.5f, 0.5f);
}
