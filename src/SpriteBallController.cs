/*
 * Plays a ball's jump animation once, then destroys the ball and raises BallAnimationPlayComplete,
 * with itself as sender, when that animation completes.
 */
using UnityEngine;
using System;
using Spine.Unity;

public class SpriteBallController : MonoBehaviour
{
    SkeletonAnimation ballAnimation;
    public event EventHandler BallAnimationPlayComplete;

    // Use this for initialization
    void Start()
    {
        ballAnimation = GetComponent<SkeletonAnimation>();
        ballAnimation.loop = false;
        ballAnimation.AnimationName = "jump";

        ballAnimation.state.Complete += (state, trackIndex, loopCount) =>
        {
            if (state.ToString() == "jump")
            {
                // Destroy takes effect at frame end, so the sender is still usable by handlers.
                Destroy(gameObject);
                BallAnimationPlayComplete(this, EventArgs.Empty);
            }
        };
    }
}
