// Stand-in for the Spine runtime (Spine): skeleton data, skeleton and animation state kept as plain state. An
// animation found by name lasts Duration seconds (1 s unless set); AnimationState.Update advances the tracks, raises
// Complete each time a track's animation reaches its end (each loop for looping ones) and then clears a finished
// non-looping track; Start is raised when an animation is set.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class Animation
    {
        public Animation(string name, float duration)
        {
            this.name = name;
            Duration = duration;
        }

        public readonly string name;
        public string Name => name;
        public float Duration { get; set; }
    }

    public class Event
    {
        public Event(string name) { Name = name; }
        public string Name { get; }
    }

    public class AtlasPage
    {
        public string name;
        public int width, height;
    }

    public class ExposedList<T>
    {
        public T[] Items = new T[16];
        public int Count;

        public void Add(T item)
        {
            if (Count == Items.Length) Array.Resize(ref Items, Count * 2);
            Items[Count++] = item;
        }

        public void Clear()
        {
            Array.Clear(Items, 0, Count);
            Count = 0;
        }
    }

    public class SkeletonData
    {
        readonly Dictionary<string, Animation> animations = new Dictionary<string, Animation>();

        public Animation FindAnimation(string animationName)
        {
            if (animationName == null) throw new ArgumentNullException(nameof(animationName));
            // An unknown name gives a new one-second animation, kept for later calls. The Spine
            // runtime returns null here instead, so its SetAnimation by name throws for a missing
            // animation, while here it never fails.
            if (!animations.TryGetValue(animationName, out Animation animation))
                animations[animationName] = animation = new Animation(animationName, 1f);
            return animation;
        }
    }

    public class Skeleton
    {
        public Skeleton(SkeletonData data) { Data = data; }

        public SkeletonData Data { get; }
        public float r = 1f, g = 1f, b = 1f, a = 1f;

        // Bones and slots are not modelled: the setup pose has nothing to restore here.
        public void SetToSetupPose() { }

        public Color GetColor() => new Color(r, g, b, a);

        public void SetColor(Color color)
        {
            r = color.r;
            g = color.g;
            b = color.b;
            a = color.a;
        }
    }

    public class AnimationStateData
    {
        public AnimationStateData(SkeletonData skeletonData) { SkeletonData = skeletonData; }
        public SkeletonData SkeletonData { get; }
    }

    public class TrackEntry
    {
        public int trackIndex;
        public Animation animation;
        public bool loop;
        public float time, timeScale = 1f;
        public Animation Animation => animation;
    }

    public class AnimationState
    {
        public delegate void StartEndDelegate(AnimationState state, int trackIndex);
        public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

        public event StartEndDelegate Start;
        public event CompleteDelegate Complete;

        readonly List<TrackEntry> tracks = new List<TrackEntry>();

        public AnimationState(AnimationStateData data) { Data = data; }

        public AnimationStateData Data { get; }
        public float TimeScale { get; set; } = 1f;

        public TrackEntry GetCurrent(int trackIndex) => trackIndex < tracks.Count ? tracks[trackIndex] : null;

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop) =>
            SetAnimation(trackIndex, Data.SkeletonData.FindAnimation(animationName), loop);

        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            if (animation == null) throw new ArgumentNullException(nameof(animation));
            while (tracks.Count <= trackIndex) tracks.Add(null);
            var entry = new TrackEntry { trackIndex = trackIndex, animation = animation, loop = loop };
            tracks[trackIndex] = entry;
            Start?.Invoke(this, trackIndex);
            return entry;
        }

        public void ClearTrack(int trackIndex)
        {
            if (trackIndex < tracks.Count) tracks[trackIndex] = null;
        }

        public void Update(float delta)
        {
            delta *= TimeScale;
            for (int i = 0; i < tracks.Count; i++)
            {
                TrackEntry entry = tracks[i];
                if (entry == null) continue;
                float lastTime = entry.time, end = entry.animation.Duration;
                entry.time += delta * entry.timeScale;
                if (entry.loop)
                {
                    if (end <= 0f) continue;
                    int before = (int)(lastTime / end), after = (int)(entry.time / end);
                    for (int count = before + 1; count <= after && tracks[i] == entry; count++)
                        Complete?.Invoke(this, i, count);
                }
                else if (entry.time >= end)
                {
                    Complete?.Invoke(this, i, 1);
                    if (tracks[i] == entry) tracks[i] = null;
                }
            }
        }
    }
}
