/*
 * Editor gizmo that draws an icon at this object and green lines joining Waypoint-tagged objects
 * in the order FindGameObjectsWithTag returns them, summing the segment lengths into Length.
 */
using UnityEngine;

public class RulerGizmos : MonoBehaviour {
	public float Length;
	void OnDrawGizmos( ) {
		Gizmos.DrawIcon(this.transform.position, "Waypoint.png");
        GameObject[] Waypoints = GameObject.FindGameObjectsWithTag("Waypoint");
                if (Waypoints.Length > 1)
        {
            Gizmos.color = Color.green;
            Vector3 differenceVector = Vector3.zero;
            // Reset on each draw. Waypoints at x=0, 3 and 7 give 3 + 4 = 7. With fewer than two
            // waypoints, Length keeps its old value.
            Length = 0;
            for (int i = 0; i < Waypoints.Length - 1; ++i) {
                differenceVector = Waypoints[i].transform.position - Waypoints[i + 1].transform.position;
                Length += differenceVector.magnitude;
                Gizmos.DrawLine(Waypoints[i].transform.position, Waypoints[i + 1].transform.position);
			}
		}
	}
}
