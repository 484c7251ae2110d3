/*
 * A pooled sprite effect that plays one of several animation clips, chosen by hit-effect type, and
 * despawns itself when the animation reports that it is complete. Clip names are hashed in the
 * editor, so playback looks up states by integer hash at runtime. The sprite's render layer is
 * copied into the saved state. A restored frame therefore draws the effect on the same layer it
 * had when the state was saved.
 */
using System.Collections.Generic;
using VeldeTra.ProjectHolo;
using UnityEngine;
using UnityEngine.Serialization;

public class EHHitFX : EHSpawnableActor
{
    private int GameFXLayer;
    private int DefaultLayer;
    [SerializeField]
    private SpriteRenderer FXSprite;

    private HitFXStateHolder hitFXStateHolder;
    
    protected override void Awake()
    {
        base.Awake();
        GameFXLayer = LayerMask.NameToLayer("GameFX");
        DefaultLayer = LayerMask.NameToLayer("Default");
        
        // This gives typed access to the base's state holder so that Layer can be written
        // directly. The field is null unless that holder really is a HitFXStateHolder.
        hitFXStateHolder = actorStateHolder as HitFXStateHolder;
    }

    protected override EHSceneComponent.SceneComponentState InitializeActorStateHolder()
    {
        return new HitFXStateHolder();
    }

    private class HitFXStateHolder : EHActor.ActorStateHolder
    {
        public int Layer;
    }
    
    [System.Serializable]
    private class FAnimProperties
    {
        public EHState Clip;
        [HideInInspector, SerializeField]
        public int ClipHash;
    }
    
    [SerializeField]
    List<FAnimProperties> FXClips = new List<FAnimProperties>();
    
    protected void OnValidate()
    {
        if (!Application.isEditor)
            return;

        foreach (FAnimProperties CurItem in FXClips)
        {
            if (CurItem.Clip)
            { 
                // The hash is recomputed on every validation, so it follows renames of the clip
                // asset. Entries without a clip keep their old hash.
                CurItem.ClipHash = Animator.StringToHash(CurItem.Clip.name);
            }
        }
    }

    public override void OnSpawned()
    {
        base.OnSpawned();
        r_ZRotation = 0;
    }

    public override void OnDespawned()
    {
        base.OnDespawned();
        FXSprite.transform.localScale = Vector3.one;
        FXSprite.color = Color.white;
    }

    public void StartHitFX(EHitFXType HitFXType, bool ShouldFlip = false)
    {
        int TypeAsInt = (int)HitFXType;
        // The enum value is used directly as a list index, so FXClips must be ordered to match
        // EHitFXType. For example, a value of 3 with only three clips logs a warning and plays
        // nothing.
        if (TypeAsInt >= FXClips.Count)
        {
            Debug.LogWarning("Invalid parameter...");
            return;
        }

        FAnimProperties ClipProperties = FXClips[TypeAsInt];
        ActorStateMachine.PlayState(ClipProperties.ClipHash);

        r_Scale = new FVector2(ShouldFlip ? -1 : 1, 1);

        // Jump effects render on the Default layer, and every other type renders on GameFX.
        if (HitFXType == EHitFXType.JumpEffect)
        {
            FXSprite.gameObject.layer = DefaultLayer;
        }
        else
        {
            FXSprite.gameObject.layer = GameFXLayer;
        }
    }

    public void OnFXAnimationComplete()
    {
        DespawnMe();
    }

    public override EHStateHolder SaveStateHolder()
    {
        base.SaveStateHolder();
        // The layer is set on the GameObject rather than through the holder, so it has to be
        // copied into the holder at save time.
        hitFXStateHolder.Layer = FXSprite.gameObject.layer;
        return hitFXStateHolder;
    }

    public override void LoadStateHolder(EHStateHolder ReloadedState)
    {
        base.LoadStateHolder(ReloadedState);
        hitFXStateHolder = ReloadedState as HitFXStateHolder;
        FXSprite.gameObject.layer = hitFXStateHolder.Layer;
    }
}
