// Stand-in for the Unity engine's Camera: keeps its settings and finds the main camera; renders nothing.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public RenderTexture targetTexture;

        /// <summary>Nothing is drawn: the target keeps its blank placeholder.</summary>
        public void Render() { }

        /// <summary>The first enabled, active camera of the scene tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (var camera in FindObjectsOfType<Camera>())
                    if (camera.enabled && camera.gameObject.activeInHierarchy && camera.CompareTag("MainCamera")) return camera;
                return null;
            }
        }
    }
}
