// Stand-in for the Unity engine: audio, animation, rendering, UI, text and light components. They keep the state
// the scripts set and read, and an animator runs the events of the clips the host gives it; nothing is drawn or heard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public class AnimationClip : Object
    {
        public float length { get; internal set; }
        // What the clip does and when, in seconds from its start: its events and animated properties.
        internal (float time, Action action)[] events;
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }

    // Plays for its clip's length of game time.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        private double _stopsAt = -1;
        public int timesPlayed { get; private set; }

        public bool isPlaying => World.time < _stopsAt;
        public void Play()
        {
            timesPlayed++;
            _stopsAt = World.time + (clip == null ? 0 : clip.length);
        }
        public void Stop() => _stopsAt = -1;
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
        public string stateName { get; private set; }

        public void SetBool(string name, bool value) => _parameters[name] = value;
        public bool GetBool(string name) => _parameters.TryGetValue(name, out var v) && v is bool b && b;
        public void SetFloat(string name, float value) => _parameters[name] = value;
        public void SetInteger(string name, int value) => _parameters[name] = value;
        public void SetTrigger(string name)
        {
            _parameters[name] = true;
            StartClip(name);
        }
        /// <summary>
        /// The layer and normalizedTime arguments are ignored in this stub, unlike Unity, which
        /// starts the state at that normalized point of its clip.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = 0)
        {
            this.stateName = stateName;
            StartClip(stateName);
        }

        // The clips given by the host for a trigger or state; the playing one runs each event once its time has passed.
        internal readonly Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
        private AnimationClip _playing;
        private double _startedAt;
        private int _eventsRun;

        private void StartClip(string name)
        {
            if (clips.TryGetValue(name, out var clip)) (_playing, _startedAt, _eventsRun) = (clip, World.time, 0);
        }

        internal void RunEvents()
        {
            while (_playing != null && _eventsRun < _playing.events.Length && _playing.events[_eventsRun].time <= World.time - _startedAt + 1e-6)
                _playing.events[_eventsRun++].action();
        }
    }

    public class Sprite : Object
    {
        public Bounds bounds { get; internal set; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public string sortingLayerName = "Default";
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
        public override Bounds bounds
        {
            get
            {
                Vector3 size = sprite == null ? Vector3.zero : sprite.bounds.size, scale = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(size.x * Mathf.Abs(scale.x), size.y * Mathf.Abs(scale.y), 0));
            }
        }
    }

    public class TrailRenderer : Renderer
    {
        public bool emitting;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
    }

    public class Canvas : Behaviour { }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => _listeners.Add(call);
        public void Invoke()
        {
            foreach (var call in _listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public virtual Color color { get; set; } = Color.white;
    }

    public class Image : Graphic { }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Slider : Behaviour
    {
        private float _value;
        public float minValue, maxValue = 1f;
        /// <summary>
        /// Changing minValue or maxValue later does not re-clamp value in this stub, unlike Unity's
        /// Slider.
        /// </summary>
        public float value { get => _value; set => _value = Mathf.Clamp(value, minValue, maxValue); }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour { }
}

namespace UnityEngine.Rendering.Universal
{
    public class Light2D : Behaviour
    {
        public float intensity = 1f;
    }
}

namespace TMPro
{
    using UnityEngine;

    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text = "";
        public float alpha
        {
            get => color.a;
            set { var c = color; c.a = value; color = c; }
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }
}
