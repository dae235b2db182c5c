// Stand-in for the Unity engine, not Unity's code: the built-in components that the scripts in src/
// use, as plain state; there is no sound, animation or rendering.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public bool mute;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out var value) && value;
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = "";
    }

    public class Image : MonoBehaviour { }
}

// A timeline plays from its start and loops over its length, sending its signal at each end.
namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing }

    public class PlayableDirector : Behaviour
    {
        double time;
        public double duration;
        public PlayState state { get; private set; }
        public event Action signal;

        public void Play()
        {
            time = 0.0;
            state = PlayState.Playing;
        }

        public void Stop()
        {
            time = 0.0;
            state = PlayState.Paused;
        }

        void Update()
        {
            if (state == PlayState.Playing && (time += Time.deltaTime) >= duration)
            {
                time -= duration;
                signal?.Invoke();
            }
        }
    }
}

// Only imported by the scripts.
namespace UnityEngine.SceneManagement { }
namespace UnityEngine.SocialPlatforms.Impl { }
