// Stand-in for Unity's Camera and Light: settings kept, nothing drawn; the camera's point/ray conversions follow its transform and projection.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        [SerializeField] float m_FieldOfView = 60f;
        [SerializeField] float m_OrthographicSize = 5f;
        [SerializeField] bool m_Orthographic;
        [SerializeField] float m_NearClipPlane = 0.3f;
        [SerializeField] float m_FarClipPlane = 1000f;
        [SerializeField] float m_Depth;
        [SerializeField] int m_CullingMask = -1;
        [SerializeField] CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
        [SerializeField] Color m_BackgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        [SerializeField] RenderTexture m_TargetTexture;

        public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
        public float nearClipPlane { get { return m_NearClipPlane; } set { m_NearClipPlane = value; } }
        public float farClipPlane { get { return m_FarClipPlane; } set { m_FarClipPlane = value; } }
        public float depth { get { return m_Depth; } set { m_Depth = value; } }
        public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }
        public CameraClearFlags clearFlags { get { return m_ClearFlags; } set { m_ClearFlags = value; } }
        public Color backgroundColor { get { return m_BackgroundColor; } set { m_BackgroundColor = value; } }
        public RenderTexture targetTexture { get { return m_TargetTexture; } set { m_TargetTexture = value; } }

        public int pixelWidth { get { return m_TargetTexture != null ? m_TargetTexture.width : Screen.width; } }
        public int pixelHeight { get { return m_TargetTexture != null ? m_TargetTexture.height : Screen.height; } }
        public float aspect { get { return pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; } }

        // The first enabled, active camera tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (Camera c in Object.FindObjectsOfType<Camera>())
                    if (c != null && c.isActiveAndEnabled && c.CompareTag("MainCamera"))
                        return c;
                return null;
            }
        }

        public static Camera[] allCameras
        {
            get
            {
                List<Camera> list = new List<Camera>();
                foreach (Camera c in Object.FindObjectsOfType<Camera>())
                    if (c != null && c.isActiveAndEnabled)
                        list.Add(c);
                return list.ToArray();
            }
        }

        /// <summary>
        /// Draws nothing in this stub, unlike Unity, where Render renders the camera's view at once
        /// into its target.
        /// </summary>
        public void Render() { }

        float HalfHeight { get { return (float)Math.Tan(m_FieldOfView * 0.5f * Math.PI / 180.0); } }

        // Viewport (0..1) to a camera-local point at the given depth.
        Vector3 ViewportToLocal(Vector3 v)
        {
            float x = v.x * 2f - 1f, y = v.y * 2f - 1f;
            if (m_Orthographic)
                return new Vector3(x * m_OrthographicSize * aspect, y * m_OrthographicSize, v.z);
            float h = HalfHeight;
            return new Vector3(x * h * aspect * v.z, y * h * v.z, v.z);
        }

        Vector3 LocalToViewport(Vector3 l)
        {
            if (m_Orthographic)
                return new Vector3((l.x / (m_OrthographicSize * aspect) + 1f) * 0.5f, (l.y / m_OrthographicSize + 1f) * 0.5f, l.z);
            float h = HalfHeight;
            float z = Math.Abs(l.z) < 1e-6f ? 1e-6f : l.z;
            return new Vector3((l.x / (z * h * aspect) + 1f) * 0.5f, (l.y / (z * h) + 1f) * 0.5f, l.z);
        }

        Vector3 LocalToWorld(Vector3 l)
        {
            return transform.position + transform.rotation * l;
        }

        Vector3 WorldToLocal(Vector3 p)
        {
            return Quaternion.Inverse(transform.rotation) * (p - transform.position);
        }

        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 near = LocalToWorld(ViewportToLocal(new Vector3(position.x, position.y, m_NearClipPlane)));
            Vector3 far = LocalToWorld(ViewportToLocal(new Vector3(position.x, position.y, m_NearClipPlane + 1f)));
            return new Ray(near, far - near);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return ViewportPointToRay(ScreenToViewportPoint(position));
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            return new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            return LocalToWorld(ViewportToLocal(position));
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(position));
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            return LocalToViewport(WorldToLocal(position));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(position));
        }
    }

    public class Light : Behaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] float m_Intensity = 1f;

        public Color color { get { return m_Color; } set { m_Color = value; } }
        public float intensity { get { return m_Intensity; } set { m_Intensity = value; } }
    }
}
