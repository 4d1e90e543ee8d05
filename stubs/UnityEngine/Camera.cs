// Stand-in for the Unity engine API used by the game's scripts (the camera's projection); not Unity's code.
using System;

namespace UnityEngine
{
    // Projects with a perspective from fieldOfView (or orthographically from orthographicSize) over the whole screen.
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        const float near = 0.3f;

        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.objects)
                    if (go.activeSelf && go.tag == "MainCamera")
                        foreach (Component c in go.comps) if (c is Camera && ((Camera)c).enabled) return (Camera)c;
                return null;
            }
        }
        public static Camera mainCamera { get { return main; } }

        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        public Rect pixelRect { get { return new Rect(0, 0, pixelWidth, pixelHeight); } }

        // Half the view's height and width at distance 1 (perspective) or in world units (orthographic).
        float HalfHeight { get { return orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }
        float Aspect { get { return (float)pixelWidth / pixelHeight; } }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = HalfHeight, depth = orthographic ? 1f : p.z;
            float nx = p.x / (depth * h * Aspect), ny = p.y / (depth * h);
            return new Vector3((nx + 1) * 0.5f * pixelWidth, (ny + 1) * 0.5f * pixelHeight, p.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float h = HalfHeight, depth = orthographic ? 1f : position.z;
            float nx = position.x / pixelWidth * 2 - 1, ny = position.y / pixelHeight * 2 - 1;
            return transform.position + transform.rotation * new Vector3(nx * h * Aspect * depth, ny * h * depth, position.z);
        }

        // From the near plane through the screen point.
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 from = ScreenToWorldPoint(new Vector3(position.x, position.y, near));
            Vector3 dir = orthographic ? transform.forward : from - transform.position;
            return new Ray(from, dir);
        }
    }
}
