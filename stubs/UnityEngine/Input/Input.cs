// Stand-in for the Unity engine's Input (with Touch, TouchPhase, TouchType, KeyCode): there is no device, so there are no touches, no keys or buttons down and the mouse stays at zero.
using System;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public enum TouchType
    {
        Direct = 0
    }

    public enum KeyCode
    {
        None = 0,
        Space = 32,
        Escape = 27
    }

    /// <summary>One finger on the screen.</summary>
    public struct Touch
    {
        public int fingerId { get; }
        public Vector2 position { get; }
        public TouchPhase phase { get; }
        public TouchType type { get; }
        public float pressure { get; }
        public float maximumPossiblePressure { get; }
    }

    /// <summary>The device's input: none, as no device is attached.</summary>
    public static class Input
    {
        public static int touchCount { get { return 0; } }
        public static Touch[] touches { get { return new Touch[0]; } }
        public static bool touchPressureSupported { get { return false; } }
        public static Vector3 mousePosition { get { return Vector3.zero; } }

        /// <summary>Throws as Unity does: there is no touch at any index.</summary>
        public static Touch GetTouch(int index)
        {
            throw new ArgumentException("Index out of bounds.");
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return false;
        }

        public static bool GetMouseButton(int button)
        {
            return false;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return false;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return false;
        }
    }
}
