/*
 * A hit-stop effect. When it begins, it sets the owner's actor time scale to 0, and while
 * r_ShakeCharacter is set it wiggles the sprite horizontally each tick. When it ends, it clears
 * the shake flag, restores time scale 1 and recenters the sprite. All of this restoring is skipped
 * for a playable character whose opponent currently has a Super effect, which leaves that
 * character frozen.
 */
using UnityEngine;

public class EHHitFreezeEffect : EHEffect
{ 
    #region StateHolder
    private class HitFreezeStateHolder : EffectStateHolder
    {
        public bool ShakeCharacter;
    }

    
    public bool r_ShakeCharacter
    {
        get => hitFreezeStateHolder.ShakeCharacter;
        set => hitFreezeStateHolder.ShakeCharacter = value;
    }
    
    protected override EffectStateHolder CreateNewEffectSaveState()
    {
        return new HitFreezeStateHolder();
    }
    
    private HitFreezeStateHolder hitFreezeStateHolder;
    #endregion

    private const float OffsetCharacterShake = 0.05f;
    
    protected override void Awake()
    {
        base.Awake();
        EffectType = EEffectType.HitFreeze;
        DurationType = EEffectDuration.Duration;
        hitFreezeStateHolder = EffectSaveState as HitFreezeStateHolder;
    }

    public override void OnBeginEffect()
    {
        base.OnBeginEffect();
        r_EffectManagerComponent.GetAssociatedActor().SetActorTimeScale(0);
    }

    public override void TickEffect()
    {
        base.TickEffect();
        
        if (r_ShakeCharacter)
        {
            // sin(f·π/2 + π/2) repeats every four frames: frames 0, 1, 2 and 3 give offsets of
            // 0.05, 0, -0.05 and 0, up to float rounding.
            r_EffectManagerComponent.GetAssociatedActor().SpriteComponent.transform.localPosition = Vector2.right * (Mathf.Sin(r_FramesPassed * Mathf.PI / 2f + Mathf.PI / 2f) * OffsetCharacterShake);   
        }
    }

    public override void OnEndEffect()
    {
        base.OnEndEffect();
        // The flag is cleared so that a later use starts without shake unless it is set again.
        r_ShakeCharacter = false;

        if (r_EffectManagerComponent.GetAssociatedActor() is EHPlayableCharacter)
        {
            var Character = (EHPlayableCharacter)r_EffectManagerComponent.GetAssociatedActor();

            // While the opponent is in a Super, this character stays frozen, and the return also
            // skips resetting the time scale and sprite position.
            if (EHGameInstance.Instance.GameState.GetOpponentController(Character.CharacterController)
                .PossessedCharacter.EffectManagerComponent.ContainsEffectOfType(EEffectType.Super))
            {
                return;
            }
        }
        
        var Actor = r_EffectManagerComponent.GetAssociatedActor();
        Actor?.SetActorTimeScale(1);
        Actor.SpriteComponent.transform.localPosition = Vector2.zero;
    }
    
    public override void LoadStateHolder(EHStateHolder ReloadState)
    {
        base.LoadStateHolder(ReloadState);
        hitFreezeStateHolder = ReloadState as HitFreezeStateHolder;
    }
}
