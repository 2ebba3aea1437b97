// Stand-in for UnityEngine.Camera (orthographic projection over the screen size; nothing is rendered).

namespace UnityEngine
{
    // Only orthographic math is modelled; the camera looks along +z without rotation.
    public class Camera : Behaviour
    {
        float? m_Aspect;

        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float aspect { get => m_Aspect ?? (float)Screen.width / Screen.height; set => m_Aspect = value; }

        // the first enabled camera tagged "MainCamera"
        public static Camera main
        {
            get
            {
                foreach (var c in FindObjectsOfType<Camera>()) if (c.enabled && c.gameObject.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        // z of the result = camera z + the given distance
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float h = orthographicSize, w = h * aspect;
            return new Vector3(c.x + (position.x / Screen.width * 2f - 1f) * w,
                               c.y + (position.y / Screen.height * 2f - 1f) * h,
                               c.z + position.z);
        }
    }
}
