// Stand-in for the Unity engine (not Unity itself): input and time set by the host, level loading, logging,
// and placeholders for sound, art and UI that only hold values; no sound or picture is made.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { Space = 32, Mouse0 = 323 }

    public static class Input
    {
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        // Keys that went down in this frame; the engine clears them after it.
        public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        public static Vector3 mousePosition;

        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0;
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        // Fire1 is the left mouse button, as in Unity's default input.
        public static bool GetButtonDown(string buttonName) => buttonName == "Fire1" && keysDown.Contains(KeyCode.Mouse0);
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public static class Application
    {
        // At the end of the frame the scene is removed and the host's level is built.
        public static void LoadLevel(int index) { Engine.levelToLoad = index; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        double end;

        public bool isPlaying => Engine.now < end;

        public void Play() { end = Engine.now + (clip ? clip.length : 0); }
    }

    public class Texture : Object { }

    public class Sprite : Object { }

    public class Material
    {
        public Color color = new Color(1, 1, 1, 1);
        public Texture mainTexture;
    }

    public class Renderer : Component
    {
        public Material material = new Material();
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public class CharacterController : Component { }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }

    public class Image : Component
    {
        public Sprite sprite;
    }
}
