// Stand-in for the Unity engine, not the engine itself: input, frame time, cursor, quitting and
// the console. The host sets each frame's input with Input.SetFrame, which Unity does not have.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static IDictionary<string, float> axes = new Dictionary<string, float>();
        static KeyCode[] keysDown = new KeyCode[0];

        public static void SetFrame(IDictionary<string, float> frameAxes, params KeyCode[] frameKeysDown)
        {
            axes = frameAxes;
            keysDown = frameKeysDown;
        }

        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0f;

        public static bool GetKeyDown(KeyCode key) => Array.IndexOf(keysDown, key) >= 0;
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    public static class Time
    {
        // A fixed frame of 0.02 s.
        public static float deltaTime => 0.02f;
    }

    public enum CursorLockMode
    {
        None,
        Locked,
        Confined
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
    }

    public static class Application
    {
        public static event Action quitting;

        public static void Quit() => quitting?.Invoke();
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }
}
