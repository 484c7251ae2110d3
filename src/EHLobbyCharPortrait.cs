/*
 * Toggles the Talking bool of the portrait's Animator at random intervals while the object is
 * enabled. The coroutine waits one frame, sets Talking false, then flips it repeatedly.
 */
using System.Collections;
using UnityEngine;

public class EHLobbyCharPortrait : MonoBehaviour
{
    readonly int Anim_PortraitTalking = Animator.StringToHash("Talking");

    private Animator Anim;

    private void Awake()
    {
        Anim = GetComponent<Animator>();
    }

    private void OnEnable()
    {
        StartCoroutine(BobCharacterPortrait());
    }

    private IEnumerator BobCharacterPortrait()
    {
        bool IsTalking = false;
        yield return null;
        Anim.SetBool(Anim_PortraitTalking, IsTalking);

        while (true)
        {
            // Both arguments are ints, so the integer overload returns 1 to 4 inclusive, giving
            // whole-second waits.
            float WaitTime = Random.Range(1, 5);
            yield return new WaitForSeconds(WaitTime);

            IsTalking = !IsTalking;
            Anim.SetBool(Anim_PortraitTalking, IsTalking);
        }
    }
}
