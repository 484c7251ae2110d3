/*
 * Plays the counter notification animation on demand, restarting it from the start of layer 0 on
 * every PlayNotifyAnimation call.
 */
using TMPro;
using UnityEngine;

public class EHCounterNotifyUI : MonoBehaviour
{
    readonly int Anim_PlayNotify = Animator.StringToHash("CounterNotifyAnimation");

    Animator NotifyAnimator;

    [SerializeField]
    TMP_Text NotifyText;

    private void Awake()
    {
        NotifyAnimator = GetComponent<Animator>();
    }

    public void PlayNotifyAnimation()
    {
        NotifyAnimator.Play(Anim_PlayNotify, 0, 0);
    }
}
