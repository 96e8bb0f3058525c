// Stand-in for the Spine runtime (namespaces Spine and Spine.Unity.MeshGeneration): skeleton data, animation state, and empty types src/Spine names.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    // Named by src/Spine's interfaces only.
    public class ExposedList<T> : List<T> { }
    /// <summary>
    /// These are empty here, whereas Spine's own types of these names carry the runtime's data.
    /// </summary>
    public class Event { }
    public class AtlasPage { }
    public class Skin { }
    public class RegionAttachment { }
    public class MeshAttachment { }
    public class BoundingBoxAttachment { }
    public class PathAttachment { }
    public class Slot { }

    public class Skeleton
    {
        public bool FlipX { get; set; }
    }

    public class Animation
    {
        public Animation(string name, float duration) { Name = name; Duration = duration; }
        public string Name { get; private set; }
        public float Duration { get; set; }
    }

    public class SkeletonData
    {
        public List<Animation> Animations = new List<Animation>();
        public Animation FindAnimation(string animationName)
        {
            return Animations.Find(a => a.Name == animationName);
        }
    }

    public class AnimationStateData
    {
        public SkeletonData skeletonData;
        public AnimationStateData(SkeletonData skeletonData) { this.skeletonData = skeletonData; }
    }

    // One track (0). The playing animation advances with Update; Complete fires at each end of a loop,
    // or once for a non-looping animation, which then holds its last frame.
    public class AnimationState
    {
        public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);
        public event CompleteDelegate Complete;

        class Entry { public Animation anim; public bool loop, done; public double time; public int loops; }
        /// <summary>
        /// Only one entry, track 0, is kept. Spine's AnimationState keeps a list of tracks, while
        /// playing here replaces the current animation.
        /// </summary>
        Entry cur;

        public Animation Current { get { return cur == null ? null : cur.anim; } }

        internal void Play(Animation anim, bool loop)
        {
            cur = anim == null ? null : new Entry { anim = anim, loop = loop };
        }

        public void ClearTracks() { cur = null; }

        public void Update(float delta)
        {
            var e = cur;
            if (e == null || e.done) return;
            e.time += delta;
            float d = e.anim.Duration;
            int n;
            if (e.loop) n = d > 0 ? (int)((e.time + 1e-6) / d) : e.loops + 1;
            else { if (e.time < d - 1e-6) return; e.done = true; n = 1; }
            if (n <= e.loops) return;
            e.loops = n;
            var h = Complete;
            if (h != null) Host.Guard(() => h(this, 0, n));
        }

        public override string ToString() { return cur == null ? "<none>" : cur.anim.Name; }
    }
}

namespace Spine.Unity.MeshGeneration
{
    public class SubmeshInstruction { }
    public class SubmeshedMeshInstruction { }
    public class MeshAndMaterials { }
}
