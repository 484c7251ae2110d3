/*
 * Subclasses EHBaseHUD unchanged, inheriting its scene stack, input routing and audio.
 */
using UnityEngine;

public class EHCharacterSelectHUD : EHBaseHUD
{
    
}
