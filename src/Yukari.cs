/*
 * A playable character that adds nothing to EHPlayableCharacter; its constructor is empty.
 */
using VeldeTra.ProjectHolo;
using VeldeTra.ProjectHolo.Core;
using UnityEngine;

public class Yukari : EHPlayableCharacter
{
    public Yukari()
    {
        
    }
}
