/*
 * Fades a black image's alpha over time, can start a fade automatically in Awake, and can destroy
 * its object when a fade finishes. FadeIn and FadeOut run the same coroutine, which waits the
 * configured delay, snaps to the start alpha, waits a frame, then lerps to the goal. The IsFading
 * flag is shared by every fade running on this component.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class EHFadeInUI : MonoBehaviour
{
    [SerializeField] float TimeForFadeInSeconds = 1.0f;
    [SerializeField] bool DestroyOnFadeComplete = false;
    [SerializeField] float DelayBeforeBeginFade;
    [SerializeField] Image FadeoutImage;

    [SerializeField] EOnAwakeBehavior OnAwakeBehavior;

    bool IsFading = false;

    enum EOnAwakeBehavior
    {
        None,
        Fade_In,
        Fade_Out
    }


    void Awake()
    {
        switch(OnAwakeBehavior)
        {
            case EOnAwakeBehavior.Fade_In:
                {
                    FadeIn(TimeForFadeInSeconds);
                }
                break;
            case EOnAwakeBehavior.Fade_Out:
                {
                    FadeOut(TimeForFadeInSeconds);
                }
                break;
        }
    }

    /// <summary>
    /// Takes the image from transparent to opaque black (alpha 0 to 1), while FadeOut goes from 1
    /// to 0.
    /// </summary>
    public void FadeIn(float TimeToFadeIn = 1.0f)
    {
        StartCoroutine(FadeoutCoroutine(TimeToFadeIn, false));
    }

    public void FadeOut(float TimeToFadeOut = 1.0f)
    {
        StartCoroutine(FadeoutCoroutine(TimeToFadeOut, true));
    }

    IEnumerator FadeoutCoroutine(float TimeToComplete, bool IsFadingOut)
    {
        if (DelayBeforeBeginFade > 0)
        {
            yield return new WaitForSeconds(DelayBeforeBeginFade);
        }
            

        // Because IsFading is shared, an earlier fade that checks its loop while this one holds
        // the flag false leaves its loop and jumps to its own goal alpha.
        IsFading = false;
        FadeoutImage.color = new Color(0.0f, 0.0f, 0.0f, IsFadingOut ? 1.0f : 0.0f);
        yield return null;
        IsFading = true;

        float TimeThatHasPassed = 0.0f;
        float StartAlpha = IsFadingOut ? 1 : 0;
        float GoalAlpha = IsFadingOut ? 0 : 1;

        // With TimeToComplete 1 and 0.25 s frames, fading in steps the alpha through 0.25, 0.5,
        // 0.75 and 1. A time of zero skips the loop entirely.
        while (TimeThatHasPassed < TimeToComplete && IsFading)
        {
            TimeThatHasPassed += Time.deltaTime;
            FadeoutImage.color = new Color(0.0f, 0.0f, 0.0f, Mathf.Lerp(StartAlpha, GoalAlpha, TimeThatHasPassed / TimeToComplete));
            yield return null;
        }
        // Snaps to the goal so that a loop cut short by IsFading still ends fully faded.
        FadeoutImage.color = new Color(0.0f, 0.0f, 0.0f, GoalAlpha);

        if(DestroyOnFadeComplete)
        {
            Destroy(gameObject);
        }
    }
}
