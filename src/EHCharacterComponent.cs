/*
 * Base for playable-character components; Awake casts the required actor to EHPlayableCharacter
 * for subclasses.
 */
using UnityEngine;

[RequireComponent(typeof(EHPlayableCharacter))]
public class EHCharacterComponent : EHActorComponent
{
    public EHPlayableCharacter AssociatedCharacter { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        AssociatedCharacter = (EHPlayableCharacter)AssociatedActor;
    }
}
