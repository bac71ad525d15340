// Stand-in for the engine's Camera: an orthographic camera that keeps its settings (size, the layers it draws, its target texture) and maps world points to the fixed screen; nothing is drawn.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        /// <summary>The layers the camera draws, one bit per layer number; all of them by default.</summary>
        public int cullingMask = -1;

        /// <summary>Where Render draws; null for the screen.</summary>
        public RenderTexture targetTexture;

        /// <summary>Draws the camera's view once, now, into its target; nothing is drawn.</summary>
        public void Render()
        {
        }

        /// <summary>The first enabled camera tagged MainCamera, or null.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera camera in (Camera[])FindObjectsOfType(typeof(Camera)))
                {
                    if (camera.enabled && camera.tag == "MainCamera")
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        /// <summary>Pixels from the bottom-left corner; z is the depth in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = position - transform.position;
            float halfHeight = orthographicSize;
            float halfWidth = orthographicSize * Screen.width / Screen.height;
            return new Vector3((local.x / halfWidth + 1f) * 0.5f * Screen.width, (local.y / halfHeight + 1f) * 0.5f * Screen.height, local.z);
        }

        /// <summary>The inverse of WorldToScreenPoint.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfHeight = orthographicSize;
            float halfWidth = orthographicSize * Screen.width / Screen.height;
            Vector3 local = new Vector3((position.x / Screen.width * 2f - 1f) * halfWidth, (position.y / Screen.height * 2f - 1f) * halfHeight, position.z);
            return transform.position + local;
        }
    }
}
