// Stand-in for Spine's Unity components (Spine.Unity): SkeletonDataAsset, SkeletonRenderer, SkeletonAnimation, SkeletonUtility.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine.Unity
{
    // The skeleton art is missing: the asset only holds animation names and lengths (seconds),
    // which the host gives it, e.g. SkeletonDataAsset.Create(("idle", 1f), ("attack", 0.8f)).
    public class SkeletonDataAsset : UnityEngine.Object
    {
        public List<string> animationNames = new List<string>();
        public List<float> animationDurations = new List<float>();

        public static SkeletonDataAsset Create(params (string name, float duration)[] animations)
        {
            var a = new SkeletonDataAsset();
            foreach (var x in animations) a.Add(x.name, x.duration);
            return a;
        }

        public SkeletonDataAsset Add(string animationName, float duration)
        {
            animationNames.Add(animationName);
            animationDurations.Add(duration);
            return this;
        }

        public SkeletonData GetSkeletonData(bool quiet = false)
        {
            var d = new SkeletonData();
            for (int i = 0; i < animationNames.Count; i++)
                d.Animations.Add(new Animation(animationNames[i], i < animationDurations.Count ? animationDurations[i] : 0));
            return d;
        }

        public AnimationStateData GetAnimationStateData() { return new AnimationStateData(GetSkeletonData()); }
    }

    public class SkeletonRenderer : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public Skeleton skeleton = new Skeleton();     // runtime object: not copied by Instantiate
    }

    // Plays one animation at a time on track 0; time advances in Update by Time.deltaTime.
    public class SkeletonAnimation : SkeletonRenderer
    {
        public bool loop;
        public Spine.AnimationState state = new Spine.AnimationState();
        [SerializeField] string _animationName;       // the start-up animation a prefab carries
        bool played;

        // Setting it plays that animation from the start (looping if `loop`); a name the
        // skeleton lacks is logged and nothing plays.
        public string AnimationName
        {
            get { var a = state.Current; return a == null ? null : a.Name; }
            set { _animationName = value; played = true; Play(value); }
        }

        void Play(string animationName)
        {
            if (string.IsNullOrEmpty(animationName)) { state.ClearTracks(); return; }
            var anim = skeletonDataAsset == null ? null : skeletonDataAsset.GetSkeletonData().FindAnimation(animationName);
            if (anim == null) Debug.LogError("Spine: animation not found: " + animationName + " (" + name + ")");
            state.Play(anim, loop);
        }

        void Start()
        {
            if (!played && !string.IsNullOrEmpty(_animationName)) { played = true; Play(_animationName); }
        }

        void Update() { state.Update(Time.deltaTime); }
    }

    public class SkeletonUtility : MonoBehaviour
    {
        public SkeletonRenderer skeletonRenderer;

        void Awake()
        {
            if (skeletonRenderer == null) skeletonRenderer = GetComponent<SkeletonRenderer>();
        }
    }
}
