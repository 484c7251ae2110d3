/*
 * Recolours a character's sprites by building a lookup texture. Each opaque pixel of the default
 * palette gives lookup coordinates from its red and green values, and the entry there gets the alt
 * palette's colour at the same pixel position. The result is set as _SwapTex on the first child
 * SpriteRenderer's material. Both palettes come from the character's data, where index 0 is the
 * default.
 */
using System.Collections.Generic;
using UnityEngine;

public class EHCharacterPalette : MonoBehaviour
{
    private Texture2D AltColorPalette;
    private Texture2D SwapTexture;
    public void AssignColorPalette(string CharacterId, int Index)
    {
        if (GetColorPalettesForCharacter(CharacterId, Index, out var DefaultTexture, out var AltTexture) == false)
        {
            Debug.LogWarning("Invalid color palette data for CharacterId: " + CharacterId + " Index: " + Index.ToString());
            return;
        }

        if (DefaultTexture == null || AltTexture == null)
        {
            Debug.LogWarning("No Default or Alt Texture Set...");
            return;
        }

        AltColorPalette = AltTexture;
        
        // 256x256 covers every 8-bit red/green pair; point filtering and clamping keep lookups
        // from blending neighbouring entries.
        if (SwapTexture != null)
        {
            Destroy(SwapTexture);
        }
        SwapTexture = new Texture2D(256, 256, TextureFormat.ARGB32, false, false);

        SwapTexture.filterMode = FilterMode.Point;
        SwapTexture.wrapMode = TextureWrapMode.Clamp;

        // Entries that receive no mapping stay fully transparent.
        for (int i = 0; i < SwapTexture.width; i++)
        {
            for (int j = 0; j < SwapTexture.height; j++)
            {
                SwapTexture.SetPixel(i, j, new Color(0, 0, 0, 0));
            }
        }

        HashSet<Vector2Int> UsedIds = new HashSet<Vector2Int>();
        for (int i = 0; i < DefaultTexture.width; i++)
        {
            for (int j = 0; j < DefaultTexture.height; j++)
            {
                Color ReplaceColorVal = DefaultTexture.GetPixel(i, j);

                // Red and green scaled to 0..255 are the lookup coordinates; r = 1, g = 0.2 gives
                // entry (255, 51).
                int IdX = Mathf.RoundToInt(255 * ReplaceColorVal.r);
                int IdY = Mathf.RoundToInt(255 * ReplaceColorVal.g);

                // The alt texture is read at the default's pixel position, so the two palettes are
                // expected to line up pixel for pixel.
                Color32 NewColor = AltColorPalette.GetPixel(i, j);
                
                if (ReplaceColorVal.a != 0)
                {
                    // Transparent default pixels are skipped. When two opaque pixels share a
                    // red/green pair, the first one scanned keeps the entry and later ones are
                    // only logged.
                    if (!UsedIds.Add(new Vector2Int(IdX, IdY)))
                    {
                        Debug.LogError("There was a duplicate  " + ReplaceColorVal + " " + IdX + " " + IdY);
                        continue;
                    }
                    
                    SwapTexture.SetPixel(IdX, IdY, NewColor);
                }
            }
        }

        SwapTexture.Apply();

        GetComponentInChildren<SpriteRenderer>(true).material.SetTexture("_SwapTex", SwapTexture);
    }
    
    private bool GetColorPalettesForCharacter(string CharacterId, int Index, out Texture2D DefaultTexture, out Texture2D AltTexture)
    {
        EHCharacterData CharacterData = EHGameInstance.Instance.DataTableManager.GetCharacterDataById(CharacterId);

        if (CharacterData == null)
        {
            DefaultTexture = null;
            AltTexture = null;
            return false;
        }

        // Index 0 is accepted and makes the alt palette the default itself, so every colour maps
        // to itself.
        if (Index < 0 || Index >= CharacterData.ColorPalettes.Count)
        {
            DefaultTexture = null;
            AltTexture = null;
            return false;
        }

        DefaultTexture = CharacterData.ColorPalettes[0];
        AltTexture = CharacterData.ColorPalettes[Index];
        return true;
    }
}
