/*
 * Randomizes one chat row by picking a profile color from PfPColors and stretching the text bar to
 * a random width between 5 and 30.
 */
using UnityEngine;

public class EHChatDisplayNode : MonoBehaviour
{
    [SerializeField] private Color[] PfPColors;
    [SerializeField] private SpriteRenderer PfP;
    [SerializeField] private Transform TextSprite;

    public void GenerateRandomText()
    {
        PfP.color = PfPColors[Random.Range(0, PfPColors.Length)];
        TextSprite.localScale = new Vector3(Random.Range(5.0f, 30.0f), 1, 1);
    }

}
