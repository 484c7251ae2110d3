/// <summary>
/// Game-wide enumerations in the global namespace for attacks, characters, input devices, drawing,
/// effects, game modes, hit effects, languages, meter changes and sync status. Some are byte-backed
/// to stay small. Some declare aliases that share a value with another member.
/// </summary>
public enum EAttackHeight
{
    Mid,
    Overhead,
    Low,
    Unblockable
}

/// <summary>
/// Byte-backed, so a value fits in one byte wherever it is stored.
/// </summary>
public enum EAttackType : byte
{
    Normal,
    Launcher,
    Grab,
    KnockDown,
    Grounded,
    NoHitstun
}

public enum ECharacterType : byte
{
    Gura,
    Ina,
    Kiara
}

/// <summary>
/// Byte-backed counterpart of the EConditionType declared in the AI namespace; code inside that
/// namespace resolves to that one instead.
/// </summary>
public enum EConditionType : byte
{
    Equal,
    NotEqual,
    Greater,
    Lesser
}

public enum EControllerType
{
    Default,
    Xbox,
    PlayStation,
    Keyboard
}

public enum EDrawLayer
{
    Default,
    TopCharacter,
    BottomCharacter
}

/// <summary>
/// Explicit values, where Player1 and Player2 are aliases for the top and bottom character values 6
/// and 7.
/// </summary>
public enum EDrawOrder
{
    Default = 8,
    TopCharacter = 6,
    BottomCharacter = 7,
    Player1 = TopCharacter,
    Player2 = BottomCharacter
}

public enum EEffectDuration
{
    Instant,
    Duration,
    Infinite
}

public enum EEffectType
{
    Default,
    HitFreeze,
    HitStun,
    Knockback,
    Combo,
    Super,
    Dash,
    CameraShake,
    GuraTridentHold
}

public enum EEventNoticeType
{
    Counter,
    ThrowBreak
}

public enum EGameModeType
{
    None,
    Local,
    Training,
    Networked
}

public enum EHitFXType
{
    HitConfirm,
    HitBlocked,
    TechEffect,
    JumpEffect,
    PushBlock,
    SuperEffect,
    Dash,
    GuraSplash,
    FatalStrike
}

public enum ELocalizedLanguage
{
    EN,
    CN,
    CN_TR,
    JP,
    ID,
    ES,
    /// <summary>
    /// None is last with value 6, so the default value 0 is EN.
    /// </summary>
    None
}

public enum EMeterType
{
    HitConfirm,
    HitBlocked,
    WasHit,
    BlockedHit,
    NoAdjustment,
    /// <summary>
    /// Each alias shares the value of the member it names, so a switch cannot list an alias and its
    /// target as separate cases.
    /// </summary>
    DamageGivenHit = HitConfirm,
    DamageGivenBlock = HitBlocked,
    DamageTakenHit = WasHit,
    DamageTakenBlock = BlockedHit
}

public enum EPropertyType
{
    Bool,
    Float,
    Int,
    Trigger
}

public enum ESettingType
{
    Int,
    Bool
}

public enum ESpawnRegion
{
    Center,
    Left,
    Right
}

public enum EStackType
{
    SingleCount,
    Multiple,
    Stackable
}

public enum EStateType
{
    DefaultState,
    StateTransition
}

public enum ESyncState
{
    SyncingOpponent,
    Ready,
    EndSync
}
