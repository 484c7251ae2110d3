/*
 * Shows a short text notice for one character, such as a counter hit or a throw break. It listens
 * to OnEventNotice on the character's player state and plays the show animation each time.
 */
using TMPro;
using UnityEngine;

public class EHGameEventNotice : MonoBehaviour
{
    readonly int Anim_EventNoticeShow = Animator.StringToHash("EventNoticeShow");

    Animator Anim = new Animator();

    [SerializeField]
    TMP_Text EventNoticeText;

    private void Awake()
    {
        Anim = GetComponent<Animator>();
    }

    public void InitializeBindCharacter(EHPlayableCharacter Character)
    {
        EHPlayerState CharacterPlayerState = Character.CharacterController.PlayerState;
        CharacterPlayerState.OnEventNotice += OnEventNoticeType;
    }

    public void OnEventNoticeType(EEventNoticeType EventNoticeType)
    {
        string EventName = "";
        // Any other notice type shows empty text but still plays the animation.
        switch(EventNoticeType)
        {
            case EEventNoticeType.Counter:
                EventName = "Counter";
                break;
            case EEventNoticeType.ThrowBreak:
                EventName = "Break!";
                break;
            default:
                break;
        }

        EventNoticeText.text = EventName;

        Anim.Play(Anim_EventNoticeShow);
    }
}
