// The characters: each a prefab with its state machine, components, attack table and command list. A character's
// states (the state machine JSON, its EHState assets and their clips) are added by one function per character.
using System;
using System.Collections.Generic;
using UnityEngine;
using VeldeTra.ProjectHolo;
using VeldeTra.ProjectHolo.CharacterComponent;
using VeldeTra.ProjectHolo.Physics;

namespace ProjectHolo.Assets
{
    public static class FighterPrefabs
    {
        /** Every property that the characters' code sets on its state machine; a condition may name only these. */
        static readonly (string Name, EPropertyType Type)[] Properties =
        {
            ("LightPress", EPropertyType.Trigger), ("LightRelease", EPropertyType.Trigger),
            ("MediumPress", EPropertyType.Trigger), ("MediumRelease", EPropertyType.Trigger),
            ("HeavyPress", EPropertyType.Trigger), ("HeavyRelease", EPropertyType.Trigger),
            ("SpecialPress", EPropertyType.Trigger), ("SpecialRelease", EPropertyType.Trigger),
            ("Grab", EPropertyType.Trigger), ("AnyAttack", EPropertyType.Trigger),
            ("QCF", EPropertyType.Trigger), ("QCB", EPropertyType.Trigger), ("DoubleQCF", EPropertyType.Trigger),
            ("DoubleD", EPropertyType.Trigger), ("HCF", EPropertyType.Trigger),
            ("ChargeH", EPropertyType.Trigger), ("ChargeV", EPropertyType.Trigger),
            ("Burst", EPropertyType.Trigger), ("Jump", EPropertyType.Trigger),
            ("DashF", EPropertyType.Trigger), ("DashB", EPropertyType.Trigger),
            ("HitConfirm", EPropertyType.Trigger), ("WasHit", EPropertyType.Trigger),
            ("Parry", EPropertyType.Trigger), ("Win", EPropertyType.Trigger),
            ("Light", EPropertyType.Bool), ("Medium", EPropertyType.Bool), ("Heavy", EPropertyType.Bool),
            ("Special", EPropertyType.Bool), ("IsInAir", EPropertyType.Bool), ("HitStun", EPropertyType.Bool),
            ("IsDead", EPropertyType.Bool),
            ("HInput", EPropertyType.Int), ("VInput", EPropertyType.Int), ("EXBars", EPropertyType.Int),
            ("HitType", EPropertyType.Int), ("GrabId", EPropertyType.Int), ("WinFrame", EPropertyType.Int),
            ("VVelocity", EPropertyType.Float),
        };

        public static EHPlayableCharacter Get(string id)
        {
            return Cache.Get<EHPlayableCharacter>(id + "_Prefab", () => id switch
            {
                "kiara" => Build<EHKiara, EHKiaraDamageComponent, EHChargeCharacterInputComponent>(id, ECharacterType.Kiara, AddKiaraStates),
                "ina" => Build<EHNinomaeIna, EHCharacterDamageableComponent, EHCharacterInputComponent>(id, ECharacterType.Ina, AddInaStates),
                "gura" => Build<EHGawrGura, EHCharacterDamageableComponent, EHCharacterInputComponent>(id, ECharacterType.Gura, AddGuraStates),
                _ => null,
            });
        }

        public static EHCharacterAttackTable GetAttackTable(string id)
        {
            return Cache.Get(id + "_AttackTable", () => Editor.Asset<EHCharacterAttackTable>(id + "_AttackTable"));
        }

        /** The moves the pause menu's command list shows: a name with its input, a motion glyph and the move's picture. */
        public static List<EHCharacterCommandData> GetCommandList(string id)
        {
            List<EHCharacterCommandData> commands = new List<EHCharacterCommandData>();
            string title = Title(id);
            switch (id)
            {
                case "kiara":
                    Command(commands, title, "Parry", "Parry: back, down-back, down + Special", "QCB");
                    Command(commands, title, "RisingCharge", "Rising Charge: hold down, then up + Special", "ChargeV");
                    Command(commands, title, "DashingCharge", "Dashing Charge: hold back, then forward + Special", "ChargeH");
                    Command(commands, title, "FireBreath", "Fire Breath (2 bars): back, down, forward + Special", "HCF");
                    break;
                case "ina":
                    Command(commands, title, "Tentacle", "Tentacle: down, down-forward, forward + Light or Medium", "QCF");
                    Command(commands, title, "Portal", "Portal: down, down-back, back + Special", "QCB");
                    Command(commands, title, "Tako", "Tako: down, down + Special", "DoubleD");
                    Command(commands, title, "Super", "Super (2 bars): down, forward, down, forward + Special", "DoubleQCF");
                    break;
                case "gura":
                    Command(commands, title, "Trident", "Trident: down, down-forward, forward + Special (hold to charge)", "QCF");
                    Command(commands, title, "DodgeRoll", "Dodge Roll: down, down-back, back + Special", "QCB");
                    Command(commands, title, "SakamataStrike", "Great Sakamata Strike (2 bars): down, forward, down, forward + Special", "DoubleQCF");
                    break;
            }
            Command(commands, title, "Dash", "Dash: forward, forward or Medium + Heavy", "DoubleF");
            Command(commands, title, "Grab", "Grab: Light + Special", "Grab");
            Command(commands, title, "Burst", "Burst: Light + Medium + Heavy + Special", "Burst");
            return commands;
        }

        static void Command(List<EHCharacterCommandData> commands, string title, string move, string name, string motion)
        {
            commands.Add(new EHCharacterCommandData
            {
                CommandName = name,
                CommandIcons = Editor.Sprite("Motion_" + motion),
                CommandImage = Editor.Sprite(title + "_" + move),
            });
        }

        static string Title(string id)
        {
            return char.ToUpper(id[0]) + id.Substring(1);
        }

        /** Kiara's states. */
        static void AddKiaraStates(FighterStates states)
        {
            AddCommonStates(states);
        }

        /** Ina's states. */
        static void AddInaStates(FighterStates states)
        {
            AddCommonStates(states);
        }

        /** Gura's states. */
        static void AddGuraStates(FighterStates states)
        {
            AddCommonStates(states);
        }

        /** Standing (the default state, free to turn toward the opponent) and the win pose the match's end triggers. */
        static void AddCommonStates(FighterStates states)
        {
            AnimationClip idle = states.Add("Idle", 1f, true);
            states.Curve(idle, "", "EHMovementComponent", "AnimCanChangeDirections", 1f);
            states.Add("Win", 1f, true);
            states.AnyState(FighterStates.On("Win", "Win"));
        }

        static TCharacter Build<TCharacter, TDamage, TInput>(string id, ECharacterType type, Action<FighterStates> addStates)
            where TCharacter : EHPlayableCharacter
            where TDamage : EHCharacterDamageableComponent
            where TInput : EHCharacterInputComponent
        {
            string title = Title(id);
            FighterStates states = new FighterStates(title);
            addStates(states);

            TCharacter character;
            using (Engine.AssetScope())
            {
                GameObject go = Editor.Object(title);
                go.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { name = title + "_Animator", animationClips = states.Clips.ToArray() };
                character = go.AddComponent<TCharacter>();
                character.Set("CharacterId", id);
                character.Set("CharacterType", type);

                EHStateMachine stateMachine = go.AddComponent<EHStateMachine>();
                stateMachine.Set("StateMachineJson", states.ToJson());
                stateMachine.Set("AllValidStates", states.States);

                go.AddComponent<EHPhysics2D>();
                EHBoxCollider2D collider = go.AddComponent<EHBoxCollider2D>();
                collider.ColliderSize = new FVector2(1f, 2f);
                collider.IsCharacterCollider = true;
                collider.ColliderType = EHBoxCollider2D.EColliderType.Physics;
                go.AddComponent<EHMovementComponent>();
                go.AddComponent<TInput>();

                EHCharacterAttackComponent attack = go.AddComponent<EHCharacterAttackComponent>();
                Transform grabPivot = Editor.Object("GrabPivot", go.transform).transform;
                grabPivot.localPosition = new Vector3(1f, 1f, 0f);
                attack.Set("GrabPivot", grabPivot);
                go.AddComponent<TDamage>();

                go.AddComponent<EHHitboxComponent>();
                GameObject hurtbox = Editor.Object("Hurtbox", go.transform);
                hurtbox.transform.localPosition = new Vector3(0f, 1f, 0f);
                hurtbox.transform.localScale = new Vector3(1f, 2f, 1f);
                hurtbox.AddComponent<EHHitbox>().Set("hitboxType", EHHitbox.EHitboxType.Hurtbox);

                go.AddComponent<EHEffectManagerComponent>();
                go.AddComponent<AudioSource>();
                go.AddComponent<EHAudioActorComponent>().Set("SoundFXList", new List<EHAudioSoundFX>());
                go.AddComponent<EHCharacterPalette>();

                SpriteRenderer sprite = Editor.Object(title + "Sprite", go.transform).AddComponent<SpriteRenderer>();
                sprite.sprite = Editor.Sprite(title);
                sprite.material = new Material { name = "PaletteSwap" };
                Editor.Object("Shadow", go.transform).AddComponent<EHCharacterShadow>();
            }
            return character;
        }

        /** What a character's states are made of: the JSON state machine, an EHState asset per state and its clips. */
        sealed class FighterStates
        {
            readonly string Title;
            readonly List<State> JsonStates = new List<State>();
            readonly List<Transition> AnyTransitions = new List<Transition>();
            public readonly List<EHState> States = new List<EHState>();
            public readonly List<AnimationClip> Clips = new List<AnimationClip>();

            public FighterStates(string title)
            {
                Title = title;
            }

            /** A state with one clip; the clip's name is the character's title and the state's name. */
            public AnimationClip Add(string name, float length, bool looping, params Transition[] transitions)
            {
                AnimationClip clip = new AnimationClip { name = Title + "_" + name, length = length, isLooping = looping, wrapMode = looping ? WrapMode.Loop : WrapMode.Once };
                EHClipData clipData = new EHClipData()
                    .Set("Clips", new[] { clip })
                    .Set("PropertyOffset", "")
                    .Set("ExitTransitions", Array.Empty<Transition>());
                EHState state = Editor.Asset<EHState>(name);
                state.StateId = Animator.StringToHash(name);
                state.Set("ClipDataList", new[] { clipData });
                States.Add(state);
                Clips.Add(clip);
                JsonStates.Add(new State { StateName = name, Transitions = transitions });
                return clip;
            }

            /** A field that the clip holds at one value while it plays. */
            public void Curve(AnimationClip clip, string path, string component, string field, float value)
            {
                clip.Curves.Add(new AnimationClipCurve { Path = path, Component = component, Field = field, Curve = AnimationCurve.Constant(0f, clip.length, value) });
            }

            public void AnyState(params Transition[] transitions)
            {
                AnyTransitions.AddRange(transitions);
            }

            /** A transition taken as soon as the trigger is set. */
            public static Transition On(string state, string trigger)
            {
                return new Transition
                {
                    StateName = state,
                    Conditions = new[] { new Condition { PropertyName = trigger, ConditionType = EConditionType.Equal, Value = 1f } },
                };
            }

            public TextAsset ToJson()
            {
                List<AnimProperty> properties = new List<AnimProperty>();
                foreach ((string name, EPropertyType type) in Properties)
                {
                    properties.Add(new AnimProperty { PropertyName = name, PropertyType = type });
                }
                StateMachine machine = new StateMachine
                {
                    AnimProperties = properties.ToArray(),
                    DefaultState = "Idle",
                    AnyState = new State { StateName = "Any", Transitions = AnyTransitions.ToArray() },
                    States = JsonStates.ToArray(),
                    Transitions = Array.Empty<State>(),
                };
                return new TextAsset(JsonUtility.ToJson(machine)) { name = Title + "_StateMachine" };
            }
        }
    }
}
