/*
 * Drives the cinematic screen's animation tick by tick instead of letting the Animator advance on
 * its own. SetState picks a clip and converts its length into a count of fixed ticks. Each
 * UpdateCinematic call then seeks the animator to the normalized time TotalFramesPassed /
 * FramesInAnimation and advances the counter. SetState must come before UpdateCinematic, and
 * UpdateCinematic is then called once per tick.
 */
using UnityEngine;

public class EHCinematicUI : MonoBehaviour
{
    public enum ECinematicState
    {
        Intro,
        Outro,
        None
    }

    int TotalFramesPassed = 0;
    int FramesInAnimation;

    [SerializeField]
    AnimationClip IntroAnimationClip;

    [SerializeField]
    AnimationClip OutroAnimationClip;

    int AnimationClipId;

    ECinematicState CurrentState;
    // Components
    Animator CinematicScreenAnimator;

    private void Awake()
    {
        CinematicScreenAnimator = GetComponent<Animator>();
    }

    public void SetState(ECinematicState CinematicState)
    {
        CurrentState = CinematicState;
        TotalFramesPassed = 0;
        switch(CinematicState)
        {
            case ECinematicState.Intro:
                // Example: a 2 second clip with a fixed delta of 1/60 gives 120 frames.
                FramesInAnimation = Mathf.RoundToInt(IntroAnimationClip.length / EHTime.FixedDeltaTime);
                AnimationClipId = Animator.StringToHash(IntroAnimationClip.name);
                break;
            case ECinematicState.Outro:
                FramesInAnimation = Mathf.RoundToInt(OutroAnimationClip.length / EHTime.FixedDeltaTime);
                AnimationClipId = Animator.StringToHash(OutroAnimationClip.name);
                break;
            case ECinematicState.None:
                // None shows the first frame of the intro clip: with one frame and a counter of 0,
                // the seek lands at time 0 and is applied immediately.
                FramesInAnimation = 1;
                AnimationClipId = Animator.StringToHash(IntroAnimationClip.name);
                UpdateCinematic();
                break;
        }
    }

    public void UpdateCinematic()
    {
        // Frame 60 of 120 seeks to normalized time 0.5 on layer 0.
        CinematicScreenAnimator.Play(AnimationClipId, 0, TotalFramesPassed / (float)FramesInAnimation);
        // A zero-length Update applies the seeked pose now without advancing time.
        CinematicScreenAnimator.Update(0.0f);
        TotalFramesPassed++;
    }
}
