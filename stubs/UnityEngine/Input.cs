/*
 * Stand-in for Unity's Input, Time and Debug. Input is the state of the current frame, set by the
 * text screen (TextScreen) or a test before the frame runs; a named button is held while the key
 * of that name is. Debug.Log keeps every line in PlayerLoop.log and echoes it to PlayerLoop.output.
 */
using System.Collections.Generic;

namespace UnityEngine {
    public enum KeyCode {
        Escape
    }

    public static class Input {
        /// <summary>Where the mouse points, in world units.</summary>
        internal static Vector2 mouseWorldPosition;
        internal static readonly bool[] buttonsDown = new bool[3];
        internal static readonly HashSet<string> keysHeld = new HashSet<string>();

        internal static int pendingButton = -1;

        /// <summary>The button is pressed in the frame after the next: a mouse first comes over
        /// what it clicks.</summary>
        internal static void PressMouseButton(int button) {
            pendingButton = button;
        }

        /// <summary>The key ("escape", "1", ...) is held in the next frame.</summary>
        internal static void HoldKey(string key) {
            keysHeld.Add(key.ToLowerInvariant());
        }

        internal static void EndFrame() {
            System.Array.Clear(buttonsDown, 0, buttonsDown.Length);
            keysHeld.Clear();
            if (pendingButton >= 0)
                buttonsDown[pendingButton] = true;
            pendingButton = -1;
        }

        public static bool GetMouseButtonDown(int button) {
            return buttonsDown[button];
        }

        public static bool GetKey(KeyCode key) {
            return keysHeld.Contains(key.ToString().ToLowerInvariant());
        }

        public static bool GetButton(string buttonName) {
            return keysHeld.Contains(buttonName.ToLowerInvariant());
        }
    }

    public static class Time {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class Debug {
        public static void Log(object message) {
            PlayerLoop.Write(message == null ? "Null" : message.ToString());
        }

        internal static void LogError(object message) {
            PlayerLoop.Write("Error: " + message);
        }
    }
}
