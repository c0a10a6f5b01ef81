// Stand-in for UnityEngine.Camera, Canvas and RenderMode (engine substitute for running the scripts outside Unity).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private static readonly List<Camera> enabledCameras = new();

        // The first enabled live camera, in enabling order, on an object named "Main Camera".
        public static Camera main
        {
            get
            {
                enabledCameras.RemoveAll(c => !c);
                return enabledCameras.Find(c => c.isActiveAndEnabled && c.gameObject.name == "Main Camera");
            }
        }

        private void OnEnable()
        {
            if (!enabledCameras.Contains(this)) enabledCameras.Add(this);
        }

        private void OnDisable() => enabledCameras.Remove(this);
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace,
    }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera;
        public float planeDistance = 100f;
        public int sortingOrder;
    }
}
