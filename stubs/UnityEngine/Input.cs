// Stand-in for the Unity engine's Input: mouse button 0, pointer position and gyroscope as
// the host sets them (Host.SetPointer, Input.gyro).
namespace UnityEngine
{
    public static class Input
    {
        internal static bool down;
        internal static int downFrame = -1, upFrame = -1;

        public static Vector3 mousePosition { get; internal set; }
        public static bool multiTouchEnabled { get; set; } = true;
        public static Gyroscope gyro { get; internal set; } = new Gyroscope();

        public static bool GetMouseButton(int button) => button == 0 && down;
        public static bool GetMouseButtonDown(int button) => button == 0 && downFrame == Time.frameCount;
        public static bool GetMouseButtonUp(int button) => button == 0 && upFrame == Time.frameCount;

        /// <summary>A press or release counts as Down or Up during the next frame.</summary>
        internal static void SetPointer(bool isDown, Vector3 position)
        {
            mousePosition = position;
            if (isDown == down) return;
            down = isDown;
            if (isDown) downFrame = Time.frameCount + 1;
            else upFrame = Time.frameCount + 1;
        }

        internal static void Reset()
        {
            down = false;
            downFrame = upFrame = -1;
            mousePosition = Vector3.zero;
            multiTouchEnabled = true;
            gyro = new Gyroscope();
        }
    }

    /// <summary>The device's gyroscope; the host sets its rates.</summary>
    public class Gyroscope
    {
        public bool enabled { get; set; }
        public Vector3 rotationRateUnbiased { get; set; }
    }
}
