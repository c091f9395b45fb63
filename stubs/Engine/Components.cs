// Stand-in for the game engine's built-in components and assets (UnityEngine, UnityEngine.UI,
// UnityEngine.EventSystems): sound, animation, sprites, cameras, particles and UI texts, images and
// sliders. Nothing is drawn or heard: each keeps what it was asked, so it can be read.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        float level = 1;
        public bool isPlaying;
        public float volume { get { return level; } set { level = Mathf.Clamp01(value); } }
        public void Play() { isPlaying = true; }
    }

    public class AudioListener : Behaviour
    {
        public static bool pause;
    }

    public class Animator : Behaviour
    {
        /// <summary>The last state asked for by Play.</summary>
        public string state;
        public HashSet<string> triggers = new HashSet<string>();
        public void Play(string stateName) { state = stateName; }
        public void SetTrigger(string name) { triggers.Add(name); }
        public void ResetTrigger(string name) { triggers.Remove(name); }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public Vector2 size = new Vector2(1, 1);
    }

    public class Texture2D : Object
    {
        public int width, height;
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect, name = texture.name };
        }
    }

    public class Camera : Behaviour
    {
        public Rect rect = new Rect(0, 0, 1, 1);
        public float orthographicSize = 5;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying;
        public void Play() { isPlaying = true; }
    }

    public class TextMesh : Component
    {
        public string text;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Slider : Behaviour
    {
        public float maxValue = 1;
        float at;
        public float value { get { return at; } set { at = value < 0 ? 0 : value > maxValue ? maxValue : value; } }
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>Placeholder of the input event system; the scripts only import its namespace.</summary>
    public class EventSystem : Behaviour { }
}
