// Stand-in for Unity's Camera: projection settings and real screen/world conversion.
// Screen space is in pixels of the full screen (Screen.width x Screen.height), origin bottom-left;
// its z is the distance in front of the camera along its forward axis. Only the camera's position
// and rotation count (its scale does not).
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        float? fixedAspect;

        public float nearClipPlane { get; set; } = 0.3f;
        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public int cullingMask { get; set; } = -1;

        public float aspect
        {
            get { return fixedAspect ?? (Screen.height == 0 ? 1f : (float)Screen.width / Screen.height); }
            set { fixedAspect = value; }
        }

        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        // The first enabled camera on an active GameObject tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (GameObject g in GameObject.scene)
                {
                    if (g.tag != "MainCamera" || !g.activeInHierarchy) continue;
                    foreach (Component c in g.components)
                    {
                        Camera cam = c as Camera;
                        if (cam != null && cam.enabled) return cam;
                    }
                }
                return null;
            }
        }

        // Half extents of the view at depth z (camera space).
        void HalfExtents(float z, out float halfW, out float halfH)
        {
            halfH = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z;
            halfW = halfH * aspect;
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Transform t = transform;
            float halfW, halfH;
            HalfExtents(position.z, out halfW, out halfH);
            Vector3 local = new Vector3(
                (position.x / pixelWidth * 2f - 1f) * halfW,
                (position.y / pixelHeight * 2f - 1f) * halfH,
                position.z);
            return t.position + t.rotation * local;
        }
    }
}
