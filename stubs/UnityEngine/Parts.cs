// Stand-in for the Unity engine (see Engine.cs): the components that the scripts use, with UnityEngine.UI,
// UnityEngine.Video and TMPro. No pixels and no audio: what a player would see or hear is printed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    // the host's animation data: a clip's length and the method its end calls (Unity's animation event)
    public class AnimationClip
    {
        public string name;
        public float length;
        public string end;
    }

    public class Animator : MonoBehaviour
    {
        public AnimationClip[] clips = new AnimationClip[0];
        public string state;
        private float played;
        private Dictionary<string, float> floats = new Dictionary<string, float>();

        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.GetValueOrDefault(name);

        public void Play(string stateName)
        {
            state = stateName;
            played = 0f;
            if (gameObject.activeInHierarchy) Host.Print(gameObject.path + " plays " + stateName);
        }

        // the default clip plays when the object starts
        void Start()
        {
            if (state == null && clips.Length > 0) state = clips[0].name;
        }

        void Update()
        {
            AnimationClip clip = clips.FirstOrDefault(c => c.name == state);
            if (clip?.end == null || played >= clip.length) return;
            played += Time.deltaTime;
            if (played >= clip.length) gameObject.SendMessage(clip.end);
        }

        internal override Component Clone()
        {
            Animator copy = (Animator)base.Clone();
            copy.floats = new Dictionary<string, float>(floats);
            return copy;
        }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public float volume = 1f;

        public void Play() => PlayOneShot(clip);

        public void PlayOneShot(AudioClip clip)
        {
            if (gameObject.activeInHierarchy) Host.Print("sound: " + clip?.name);
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 position => transform.position;

        /// <summary>
        /// Moves the object at once, while Unity's MovePosition moves the body during the next
        /// physics step.
        /// </summary>
        public void MovePosition(Vector2 position) => transform.position = new Vector3(position.x, position.y, transform.position.z);
    }

    // a trigger circle: a Rigidbody2D's object coming inside calls OnTriggerEnter2D, once for each entry
    public class Collider2D : Component
    {
        public float radius;
        internal HashSet<Rigidbody2D> inside = new HashSet<Rigidbody2D>();
    }

    public class SpriteRenderer : Component
    {
        public Color color;
    }

    public class Camera : Component
    {
        /// <summary>
        /// A fixed 1280 by 720, where Unity reports the camera's actual pixel size.
        /// </summary>
        public int pixelWidth = 1280, pixelHeight = 720;
    }

    public enum FilterMode { Point, Bilinear, Trilinear }

    // no pixels: it keeps the size and filter mode that it was given
    public class RenderTexture : Object
    {
        public readonly int width, height;
        public FilterMode filterMode = FilterMode.Bilinear;

        public RenderTexture(int width, int height) { this.width = width; this.height = height; }

        /// <summary>
        /// The depth buffer argument is ignored.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) => new RenderTexture(width, height);
        /// <summary>
        /// Does nothing, where Unity returns the texture to its pool.
        /// </summary>
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public static class Graphics
    {
        // the last texture that went to the screen (a null destination)
        public static RenderTexture screenSource;

        public static void Blit(RenderTexture source, RenderTexture dest)
        {
            // A blit into a texture is dropped here, while Unity copies the pixels into it.
            if (dest != null) return;
            if (screenSource == null || (screenSource.width, screenSource.height, screenSource.filterMode) != (source.width, source.height, source.filterMode))
                Host.Print($"screen: {source.width}x{source.height} {source.filterMode}");
            screenSource = source;
        }
    }

    public class ExecuteInEditMode : Attribute { }

    public class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }
}

namespace UnityEngine.UI
{
    public class Button : Component
    {
        public readonly ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            private readonly List<Action> listeners = new List<Action>();

            public void AddListener(Action call) => listeners.Add(call);
            public void Invoke() => listeners.ForEach(call => call());
        }
    }
}

namespace UnityEngine.Video
{
    public class VideoPlayer : Component { }
}

namespace TMPro
{
    using UnityEngine;

    public class TextMeshProUGUI : Component
    {
        private string shown = "";
        public Color color;

        public string text { get => shown; set => shown = Host.TextChanged(this, shown, value); }

        public void SetText(string sourceText) => text = sourceText;
    }

    public class TMP_InputField : Component
    {
        private string shown = "";

        public string text { get => shown; set => shown = Host.TextChanged(this, shown, value); }

        // gives it the keyboard
        public void ActivateInputField() => Input.focused = this;
    }
}
