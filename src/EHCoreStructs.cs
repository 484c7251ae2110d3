/*
 * Plain data structs passed between gameplay, networking, replay, lobby, audio and save code. Most
 * carry [Serializable] so Unity can store them in assets, inspector fields and JSON; Unity's
 * serializer skips the others when they appear as fields. FHitData is the central attack payload
 * and is reused inside FHitDataTime and FTridentSpeedData. The replay structs nest
 * FPlayerReplayData, which in turn holds an FCharacterSelection.
 */
using System;
using System.Collections.Generic;
using VeldeTra.ProjectHolo.Core;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Pairs a frame number with a UnityEvent set up in the inspector.
/// </summary>
[Serializable]
public struct FAnimationEvent
{
    public int EventFrame;
    public UnityEvent AnimationEvent;
}

public struct FAudioData
{
    public AudioClip Clip;
    public float Volume;
    public float Pitch;
    public bool IsLooping;
}

/// <summary>
/// Compact network form of one input, where both fields are ushort, so Input holds a 16-bit value
/// and Frame can only count up to 65535.
/// </summary>
[Serializable]
public struct FButtonNetworkData
{
    public ushort Input;
    public ushort Frame;
}

[Serializable]
public struct FCharacterSelection
{
    public string CharacterId;
    public int CharacterColor;
}

public struct FCharacterStatData
{
    public int Value;
}

public struct FComboData
{
    public int ComboCount;
    public int ComboDamage;
}

/// <summary>
/// Pairs an effect with the frame it was created on.
/// </summary>
internal struct FEffectData
{
    public EHEffect Effect;
    public int FrameCreated;
}

[Serializable]
public struct FGamePlayData
{
    public int LocalGamesPlayed;
    public List<FPlayData> GamesPlayed;
}

/// <summary>
/// A recorded match: its DateTime plus the replay data for each of the two players.
/// </summary>
[Serializable]
public struct FGameReplay
{
    public DateTime matchDateTime;
    public FPlayerReplayData PlayerOneReplayData;
    public FPlayerReplayData PlayerTwoReplayDate;
}

/// <summary>
/// Match-wide tuning values: a damage scale and extra frames for counter hits, freeze frames for
/// counters, and separate burst damage scales for hit and block.
/// </summary>
[Serializable]
public struct FGlobalGameData
{
    public float CounterHitDamageScale;
    public int CounterHitFrameAdd;
    public int CounterFreezeFrames;
    public float BurstDamageScaleHit;
    public float BurstDamageScaleBlock;
}

/// <summary>
/// Per-attack payload; the AI state machine reads AttackHeight from it to decide whether to add
/// Down when it reacts to a hit.
/// </summary>
[Serializable]
public struct FHitData
{
    [Tooltip("Damage that will be applied to the opponent when hit")]
    public int Damage;
    [Tooltip("The direction and force that knockback will be applied to our opponent when hit")]
    public Vector2 Knockback;
    [Tooltip("The direction and force that knockback will be applied to an oppnonent that blocked an attack")]
    public Vector2 BlockedKnockback;
    [Tooltip("Knockback that will be applied if the opponent we hit is in the air")]
    public Vector2 InAirKnockback;
    [Tooltip("The number of frames that our opponent will be locked in hitstun when hit")]
    public int HitStunFrames;
    [Tooltip("The number of frames that our opponent will be locked into tech stun. This will only be applied to a character in the air")]
    public int TechStunFrames;
    [Tooltip("The number of frames that our opponent will be locked in shield stun")]
    public int ShieldStunFrames;
    [Tooltip("The initial frames that our characters will be frozen on hit")]
    public int HitFreezeFrames;
    [Tooltip("The type of hit that was applied when hit. Will dictate the action that the opponent will perforn when hit")]
    public EAttackType AttackType;
    [Tooltip("Determines if our attack was an overhead mid or low. position will effect the block type required")]
    public EAttackHeight AttackHeight;
    [Tooltip("If no override is set, we will use the default hit SoundFX")]
    public EHAudioSoundFX HitAudioOverride;
    [Tooltip("This will activate a Camera Shake on a successful hit")]
    public EHCameraShakeEffect CameraShakeOverride;
}

[Serializable]
public struct FHitDataTime
{
    public float NormalizeTimeForHit;
    public FHitData HitData;
}

[Serializable]
public struct FKeybindData
{
    public string ActionName;
    public int BindingIndex;
    public string KeybindPath;
}

public struct FLobbyData
{
    public string Name;
    public int MaxPlayers;
    public string Version;
}

public struct FLobbyInfo
{
    public string LobbyHost;
    public string LobbyAddress;
}

/// <summary>
/// Unlike FPlayData and FCharacterSelection, which hold the character as a string id, this stores
/// it as ECharacterType.
/// </summary>
[Serializable]
public struct FOnlineData
{
    public ECharacterType CharacterId;
    public int CharacterColor;
    public int GamesPlayed;
    public int GamesWon;
    public string PlayerName;
}

[Serializable]
public struct FPlayData
{
    public string CharacterId;
    public int GamesPlayed;
    public int GamesWon;
}

/// <summary>
/// One player's side of a replay: name, input list and character choice, with inputs in the
/// controller's bitwise-combinable EButtonInput type.
/// </summary>
[Serializable]
public struct FPlayerReplayData
{
    public string PlayerName;
    public EHBaseController.EButtonInput[] PlayerInputs;
    public FCharacterSelection SelectionData;
}

/// <summary>
/// Pairs a property id with an AnimPropertyValue; it has no [Serializable], so Unity does not store
/// it as a field.
/// </summary>
public struct FPropertySerializeData
{
    public int PropertyId;
    public AnimPropertyValue Value;
}

[Serializable]
public struct FSceneTableRow
{
    public string Id;
    public EHBaseScene Scene;
}

[Serializable]
public struct FSpawnPointData
{
    public EHSpawnPoint[] CharacterSpawnPoints;
    public EHCameraSpawnPoint CameraSpawnPoint;
}

/// <summary>
/// Links a hold duration in frames to a speed scale and the hit data used for that duration.
/// </summary>
[Serializable]
public struct FTridentSpeedData
{
    public int FramesHeld;
    public float SpeedScale;
    public FHitData HitData;
}

/// <summary>
/// Bundles the game mode, game state, HUD, world manager and player state references that make up
/// one world's setup.
/// </summary>
[Serializable]
public struct FWorldSettings
{
    public EHBaseGameMode GameMode;
    public EHGameState GameState;
    public EHBaseHUD GameHUD;
    public EHGameWorldManager GameWorldManager;
    public EHPlayerState PlayerState;
}
