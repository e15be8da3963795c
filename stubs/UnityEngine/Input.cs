// Stand-in for Unity's engine, not Unity itself: the input that the host hands on frame by frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Ended
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    public static class Input
    {
        private static bool held;
        private static bool wasHeld;
        private static bool nextHeld;
        private static Vector3 nextPosition;
        private static HashSet<string> buttonsDown = new HashSet<string>();
        private static HashSet<string> nextButtonsDown = new HashSet<string>();

        /// <summary>
        /// Always empty: these machines have no touch screen.
        /// </summary>
        public static Touch[] touches => new Touch[0];

        public static Vector3 mousePosition { get; private set; }

        public static bool GetMouseButton(int button) => button == 0 && held;

        public static bool GetMouseButtonDown(int button) => button == 0 && held && !wasHeld;

        public static bool GetMouseButtonUp(int button) => button == 0 && !held && wasHeld;

        public static bool GetButtonDown(string buttonName) => buttonsDown.Contains(buttonName);

        /// <summary>
        /// The host's part: where the mouse is in the next frame, and whether its button is held.
        /// </summary>
        public static void SetMouse(Vector3 position, bool buttonHeld)
        {
            nextPosition = position;
            nextHeld = buttonHeld;
        }

        /// <summary>
        /// The host's part: the input button goes down in the next frame only.
        /// </summary>
        public static void PressButton(string buttonName)
        {
            nextButtonsDown.Add(buttonName);
        }

        internal static void NextFrame()
        {
            wasHeld = held;
            held = nextHeld;
            mousePosition = nextPosition;
            buttonsDown = nextButtonsDown;
            nextButtonsDown = new HashSet<string>();
        }
    }
}
