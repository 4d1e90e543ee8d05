// Stand-in for the Unity engine API used by the game's scripts (animation states, audio sources); not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Loop = 2 }

    // A placeholder clip: it has a name and a length, no curves.
    public class AnimationClip : Object
    {
        public float length = 1f;
    }

    [Serializable]
    public class AnimationState
    {
        public AnimationClip clip;
        public float speed = 1f, time;
        public WrapMode wrapMode;
        [NonSerialized] internal bool playing;
        public string name { get { return clip.name; } }
        public float length { get { return clip.length; } }
    }

    // Named states that play for their clip's length (Loop wraps); nothing is posed.
    public class Animation : Behaviour, IEnumerable
    {
        public AnimationClip clip;
        public bool playAutomatically = true;
        List<AnimationState> states = new List<AnimationState>();
        [NonSerialized] List<string> queued = new List<string>();

        // A state that does not exist yet is made with a placeholder clip of 1 s.
        public AnimationState this[string name]
        {
            get
            {
                AnimationState s = states.Find(x => x.clip.name == name);
                if (s != null) return s;
                AddClip(clip != null && clip.name == name ? clip : new AnimationClip { name = name }, name);
                return states[states.Count - 1];
            }
        }
        public void AddClip(AnimationClip clip, string newName)
        {
            states.RemoveAll(x => x.clip.name == newName);
            if (clip.name != newName) clip = new AnimationClip { name = newName, length = clip.length };
            states.Add(new AnimationState { clip = clip });
            if (this.clip == null) this.clip = clip;
        }
        public IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }

        internal override void Wake() { if (playAutomatically && clip != null) Play(); }

        public bool isPlaying { get { return states.Exists(s => s.playing); } }
        public bool IsPlaying(string name) { return states.Exists(s => s.playing && s.clip.name == name); }

        public bool Play() { return clip != null && Play(clip.name); }
        // Stops the others; a state already playing goes on from where it is.
        public bool Play(string animation)
        {
            AnimationState s = this[animation];
            foreach (AnimationState o in states) if (o != s) { o.playing = false; o.time = 0; }
            if (!s.playing) s.time = 0;
            s.playing = true;
            queued.Clear();
            return true;
        }
        public void CrossFade(string animation) { Play(animation); }
        public void CrossFade(string animation, float fadeLength) { Play(animation); }
        // Starts when what plays now has ended.
        public AnimationState CrossFadeQueued(string animation, float fadeLength)
        {
            if (isPlaying) queued.Add(animation);
            else Play(animation);
            return this[animation];
        }
        public void Stop() { foreach (AnimationState s in states) { s.playing = false; s.time = 0; } queued.Clear(); }
        public void Stop(string name) { AnimationState s = this[name]; s.playing = false; s.time = 0; }
        public void Rewind() { foreach (AnimationState s in states) s.time = 0; }
        // Sampling poses the bones; there are none to pose here.
        public void Sample() { }

        internal void Tick(float dt)
        {
            foreach (AnimationState s in states)
            {
                if (!s.playing) continue;
                s.time += dt * s.speed;
                if (s.time < s.length) continue;
                if (s.wrapMode == WrapMode.Loop) s.time = s.length > 0 ? s.time % s.length : 0;
                else { s.playing = false; s.time = 0; }
            }
            if (!isPlaying && queued.Count > 0)
            {
                string next = queued[0];
                queued.RemoveAt(0);
                List<string> rest = new List<string>(queued);
                Play(next);
                queued.AddRange(rest);
            }
        }
    }

    // A placeholder clip: it has a name and a length, no samples.
    public class AudioClip : Object
    {
        public float length = 1f;
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
    }

    public enum AudioRolloffMode { Logarithmic, Linear }

    // Plays for its clip's length (or on, with loop); no sound is made: each play prints "[sound] NAME".
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, minDistance = 1f, maxDistance = 500f, panLevel = 1f;
        public bool loop, playOnAwake = true, bypassEffects, ignoreListenerVolume;
        public AudioRolloffMode rolloffMode;
        [NonSerialized] bool playing;
        [NonSerialized] float position;

        internal override void Wake() { if (playOnAwake && enabled) Play(); }

        public bool isPlaying { get { return playing; } }
        public void Play()
        {
            playing = clip != null;
            position = 0;
            if (playing) Engine.Print("sound", clip.name);
        }
        public void Stop() { playing = false; position = 0; }

        internal void Tick(float dt)
        {
            if (!playing) return;
            position += dt;
            if (clip != null && position < clip.length) return;
            if (loop && clip != null) position = clip.length > 0 ? position % clip.length : 0;
            else Stop();
        }
    }
}
