using UnityEngine;
using Xunit;

/** The effect base rules and the actor time scale they drive, on an actor in the running game. */
public class EffectTests
{
    static EHEffectManagerComponent SpawnActor()
    {
        GameObject go = new GameObject("Actor");
        new GameObject("Sprite").transform.SetParent(go.transform);
        go.transform.GetChild(0).gameObject.AddComponent<SpriteRenderer>();
        go.AddComponent<EHSpawnableActor>();
        return go.AddComponent<EHEffectManagerComponent>();
    }

    [Fact]
    public void HitFreezeStopsTheActorForItsDurationAndStartsOverWhenReused()
    {
        using GameSession game = new GameSession();
        EHEffectManagerComponent effects = SpawnActor();
        EHActor actor = effects.GetAssociatedActor();
        EHHitFreezeEffect freeze = ScriptableObject.CreateInstance<EHHitFreezeEffect>();
        freeze.SetDurationFrames(3);

        effects.ApplyEffect(freeze);
        Assert.Equal(0f, actor.ActorDeltaTime);
        freeze.TickEffect();
        freeze.TickEffect();
        Assert.False(freeze.r_ReadyToRemove);
        freeze.TickEffect();
        Assert.True(freeze.r_ReadyToRemove);

        freeze.OnEndEffect();
        Assert.Equal(1f, actor.r_ActorTimeScale);
        Assert.True(actor.ActorDeltaTime > 0f);

        freeze.OnBeginEffect();
        Assert.False(freeze.r_ReadyToRemove);
        Assert.Equal(0, freeze.r_FramesPassed);
        Assert.Equal(0f, actor.r_ActorTimeScale);
    }

    [Fact]
    public void OnlyADurationEffectEndsItselfByFrameCount()
    {
        EHEffect effect = ScriptableObject.CreateInstance<EHEffect>();
        effect.SetDurationFrames(1);
        effect.OnBeginEffect();
        for (int i = 0; i < 5; i++)
        {
            effect.TickEffect();
        }
        Assert.Equal(5, effect.r_FramesPassed);
        Assert.False(effect.r_ReadyToRemove);
    }
}
