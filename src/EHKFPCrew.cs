/*
 * Gives each crew member a random hair sprite from HairSprites once, in Awake.
 */
using UnityEngine;

public class EHKFPCrew : MonoBehaviour
{
    [SerializeField] private SpriteRenderer HairSprite;
    [SerializeField] private Sprite[] HairSprites;

    void Awake()
    {
        HairSprite.sprite = HairSprites[Random.Range(0, HairSprites.Length)];
    }
}
