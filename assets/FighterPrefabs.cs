// The characters: each a prefab with its state machine, components, attack table and command list. A character's
// states (the state machine JSON, its EHState assets and their clips) are added by one function per character.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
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
            ("Destroy", EPropertyType.Trigger), ("Explode", EPropertyType.Trigger), ("Attack", EPropertyType.Trigger),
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

        /** The character's attack table: a row of hit data for each attack clip that its states added. */
        public static EHCharacterAttackTable GetAttackTable(string id)
        {
            Get(id);
            return Cache.Get(id + "_AttackTable", () => Editor.Asset<EHCharacterAttackTable>(id + "_AttackTable"));
        }

        /** The effects every character spawns (Jump, Dash, HitConfirm, …): one state a type, in EHitFXType order, each
         * despawning at its clip's end. */
        public static EHHitFX GetVisualFX()
        {
            return Cache.Get("VisualFX", BuildVisualFX);
        }

        static EHHitFX BuildVisualFX()
        {
            FighterStates states = new FighterStates("HitFX");
            states.Add("None", 1f, true);
            List<EHState> fxStates = new List<EHState>();
            foreach (EHitFXType type in Enum.GetValues(typeof(EHitFXType)))
            {
                AnimationClip clip = states.Add(type.ToString(), 0.25f, false, FighterStates.AtEnd("None"));
                states.Event(clip, 15, typeof(EHHitFX), "OnFXAnimationComplete");
                fxStates.Add(states.States[states.States.Count - 1]);
            }

            EHHitFX fx;
            using (Engine.AssetScope())
            {
                GameObject go = Editor.Object("HitFX");
                go.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { name = "HitFX_Animator", animationClips = states.Clips.ToArray() };
                fx = go.AddComponent<EHHitFX>();
                EHStateMachine stateMachine = go.AddComponent<EHStateMachine>();
                stateMachine.Set("StateMachineJson", states.ToJson("None"));
                stateMachine.Set("AllValidStates", states.States);
                SpriteRenderer sprite = Editor.Object("HitFXSprite", go.transform).AddComponent<SpriteRenderer>();
                sprite.sprite = Editor.Sprite("HitFX");
                fx.Set("FXSprite", sprite);
                states.BindEvents(stateMachine);

                IList list = (IList)Editor.NewOfFieldType(fx, "FXClips");
                foreach (EHState state in fxStates)
                {
                    object entry = Activator.CreateInstance(list.GetType().GetGenericArguments()[0], true);
                    entry.Set("Clip", state).Set("ClipHash", state.StateId);
                    list.Add(entry);
                }
                fx.Set("FXClips", list);
            }
            return fx;
        }

        /** The moves the pause menu's command list shows: a name with its input, a motion glyph and the move's picture. */
        public static List<EHCharacterCommandData> GetCommandList(string id)
        {
            List<EHCharacterCommandData> commands = new List<EHCharacterCommandData>();
            string title = Title(id);
            switch (id)
            {
                case "kiara":
                    Command(commands, title, "Parry", "Parry: down, down-back, back + Special", "QCB");
                    Command(commands, title, "RisingCharge", "Rising Charge: hold down, then up + Special", "ChargeV");
                    Command(commands, title, "DashingCharge", "Dashing Charge: hold back, then forward + Special", "ChargeH");
                    Command(commands, title, "FireBreath", "Fire Breath (2 bars): back, down-back, down, down-forward, forward + Light", "HCF");
                    Command(commands, title, "FireBall", "Fire Ball: down, down-forward, forward + Special", "QCF");
                    break;
                case "ina":
                    Command(commands, title, "Tentacle", "Tentacle: down, down-forward, forward + Light or Medium", "QCF");
                    Command(commands, title, "Portal", "Portal: down, down-back, back + Special", "QCB");
                    Command(commands, title, "PortalExplode", "Portal Explode: down, down-back, back + Light", "QCB");
                    Command(commands, title, "Tako", "Tako: down, down + Special", "DoubleD");
                    Command(commands, title, "Super", "Super (2 bars): down, down-forward, forward, down, down-forward, forward + Light", "DoubleQCF");
                    break;
                case "gura":
                    Command(commands, title, "Trident", "Trident: down, down-forward, forward + Special (hold to charge)", "QCF");
                    Command(commands, title, "DodgeRoll", "Dodge Roll: down, down-back, back + Special", "QCB");
                    Command(commands, title, "SakamataStrike", "Great Sakamata Strike (2 bars): down, down-forward, forward + Light + Special", "QCF");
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

        /** Kiara's states: her specials come from the charge input (down then up, back then forward, the half circle). */
        static void AddKiaraStates(FighterStates states)
        {
            Transition[][] specials =
            {
                Special(states, "Parry", "QCB"),
                Special(states, "RisingCharge", "ChargeV"),
                Special(states, "DashingCharge", "ChargeH"),
                Special(states, "FireBreath", "HCF", 2, "OnKiaraSuperAttack", "LightPress"),
                Special(states, "FireBall", "QCF"),
            };

            // The super: the fire breath starts on frame 25, once the camera has zoomed in.
            states.Event(states.Clip("FireBreath"), 25, null, "OnKiaraBeginSuperFireBreadth");

            // The fireball: launched from the launch point on frame 8.
            states.Event(states.Clip("FireBall"), 8, typeof(EHProjectileLaunchComponent), "OnLaunchProjectile", 0);
            states.Event(states.Clip("FireBallEX"), 8, typeof(EHProjectileLaunchComponent), "OnLaunchProjectile", 0);

            // The parry: for its first 20 frames a hit is parried (no damage) and the parry's end plays; it starts with the
            // parry start (stopped in place, light gravity).
            foreach (string parry in new[] { "Parry", "ParryEX" })
            {
                AnimationClip clip = states.Clip(parry);
                states.Curve(clip, "", "EHKiaraDamageComponent", "AnimIsParryActive", new AnimationCurve(Step(0f, 1f), Step(20 / 60f, 0f)));
                states.Event(clip, 0, null, "OnBeginParryStart");
                states.Exits(parry, FighterStates.On("ParryEnd", "Parry"));
            }
            states.Movement(states.Add("ParryEnd", 0.5f, false, FighterStates.AtEnd("Idle")), EHMovementComponent.EMovementState.Walking, 0f, false);

            // The rising charge: launched upward (the EX higher) with the hitbox on for its first 12 frames, then falling.
            states.Event(states.Clip("RisingCharge"), 0, null, "OnBeginVerticalChargeAttack");
            states.Event(states.Clip("RisingChargeEX"), 1, null, "OnBeginVerticalChargeAttackEX");
            states.Hits(states.Clip("RisingCharge"), 0, 12, Hit(900, 2f, 24, 6, EAttackHeight.Mid));
            states.Hits(states.Clip("RisingChargeEX"), 0, 12, Hit(1200, 2f, 24, 6, EAttackHeight.Mid));
            states.Exits("RisingCharge", FighterStates.AtEnd("Fall"));
            states.Exits("RisingChargeEX", FighterStates.AtEnd("Fall"));

            // The dashing charge: a dash forward with the hitbox on; its EX spends its bar through the horizontal charge attack's event.
            foreach (string charge in new[] { "DashingCharge", "DashingChargeEX" })
            {
                AnimationClip clip = states.Clip(charge);
                states.Curve(clip, "", "EHMovementComponent", "AnimMovementState", AnimationCurve.Constant(0f, clip.length, (float)EHMovementComponent.EMovementState.DashForward));
                states.Curve(clip, "", "EHMovementComponent", "AnimHorizontalSpeed", AnimationCurve.Constant(0f, clip.length, 1f));
                states.Hits(clip, 4, 20, Hit(charge == "DashingCharge" ? 1000 : 1400, 3f, 20, 6, EAttackHeight.Mid));
            }
            states.ClearEvents(states.Clip("DashingChargeEX"));
            states.Event(states.Clip("DashingChargeEX"), 0, null, "OnBeginHorizontalChargeAttack");
            states.Event(states.Clip("DashingCharge"), 0, typeof(EHMovementComponent), "OnStandingForwardDash");
            states.Event(states.Clip("DashingChargeEX"), 0, typeof(EHMovementComponent), "OnStandingForwardDash");

            AddCommonStates(states, specials);
            foreach (AnimationClip clip in states.Clips)
            {
                if (!clip.Curves.Exists(c => c.Field == "AnimIsParryActive"))
                {
                    states.Curve(clip, "", "EHKiaraDamageComponent", "AnimIsParryActive", 0f);
                }
            }
        }

        /** Kiara's effect assets: the parry start, the parry (the attacker frozen for the parry's end and 10 frames more)
         * and the rising charge's launches. */
        static void SetKiaraAssets(EHPlayableCharacter kiara, FighterStates states)
        {
            kiara.Set("ParryStartEffectPrefab", Cache.Get("ParryStartEffect", () => Editor.Asset<EHParryStartEffect>("ParryStartEffect").Set("GravityScale", 0.2f)));
            kiara.Set("ParryEffectPrefab", Cache.Get("ParryEffect", () => Editor.Asset<EHParryEffect>("ParryEffect")
                .Set("ParryEndClip", states.Clip("ParryEnd"))
                .Set("FramesToFreezeOpponent", 10)));
            kiara.Set("KiaraChargeUppercutEffect", Cache.Get("KiaraChargeUppercut", () => Editor.Asset<EHKiaraChargeUppercut>("KiaraChargeUppercut")
                .Set("DefaultLaunchSpeed", new FVector2(1f, 12f))));
            kiara.Set("KiaraChargeUppercutMedEffect", Cache.Get("KiaraChargeUppercutMed", () => Editor.Asset<EHKiaraChargeUppercut>("KiaraChargeUppercutMed")
                .Set("DefaultLaunchSpeed", new FVector2(2f, 15f))));
            kiara.Set("KiaraFireBreath", GetKiaraFireBreath());
        }

        /** Kiara's super fire breath: five fire pillars along the ground ahead of her, 1.5 apart, one every 6 frames, with
         * the camera shaking. */
        static EHKiaraSuperFireBreath GetKiaraFireBreath()
        {
            return Cache.Get("KiaraFireBreath", () => Editor.Asset<EHKiaraSuperFireBreath>("KiaraFireBreath")
                .Set("DefaultOffset", 1.5f)
                .Set("SpacingBetweenFire", 1.5f)
                .Set("FirePillarCount", 5)
                .Set("DelayFramesBetweenFire", 6)
                .Set("CameraShakeEffect", Editor.Asset<EHCameraShakeEffect>("FireBreathCameraShake")
                    .Set("ShakeIntensity", 0.2f)
                    .Set("CameraShakeDecay", 0.9f)
                    .Set("DurationFrames", 20))
                .Set("FirePillarPrefab", GetKiaraFirePillar()));
        }

        /** A fire pillar: standing where it rises for 30 frames, hitting once, then back to the pool. */
        static EHKiaraFirePillar GetKiaraFirePillar()
        {
            return Cache.Get("KiaraFirePillar", () =>
            {
                FighterStates states = new FighterStates("KiaraFirePillar");
                AnimationClip burn = states.Add("Burn", 0.5f, false, FighterStates.AtEnd("Burn"));
                states.Event(burn, 29, typeof(EHBaseProjectile), "OnBeginDespawnProjectile");
                return BuildProjectile<EHKiaraFirePillar>("KiaraFirePillar", states, Hit(500, 1f, 20, 2, EAttackHeight.Mid), false, (pillar, hitbox) =>
                {
                    pillar.Set("LaunchSpeed", 0f);
                    hitbox.transform.localPosition = new Vector3(0f, 1f, 0f);
                    hitbox.transform.localScale = new Vector3(1f, 2f, 1f);
                });
            });
        }

        /** Kiara's fireball: flies straight ahead at 8 a second and hits up to 3 times, stopping 10 frames after each hit; a hit
         * on it counts as one of them. Its last hit bursts it and it goes back to the pool. */
        static EHKiaraFireBall GetKiaraFireBall()
        {
            return Cache.Get("KiaraFireBall", () =>
            {
                FighterStates states = new FighterStates("KiaraFireBall");
                states.Add("Fly", 1f, true, FighterStates.On("Burst", "Destroy"));
                AnimationClip burst = states.Add("Burst", 0.25f, false, FighterStates.AtEnd("Fly"));
                states.Event(burst, 10, typeof(EHKiaraFireBall), "OnDespawnFireball");
                return BuildProjectile<EHKiaraFireBall>("KiaraFireBall", states, Hit(600, 2f, 16, 4, EAttackHeight.Mid), true, (fireBall, hitbox) => fireBall
                    .Set("LaunchSpeed", 8f)
                    .Set("MaxHits", 3)
                    .Set("DelayBetweenHits", 10)
                    .Set("Hitboxes", new[] { hitbox })
                    .Set("SetDirectionOfOwner", true));
            });
        }

        /** A projectile: its own component, physics without gravity, its attack with the hit data, its hitbox (and a hurtbox
         * when it can be hit, with 1000 health), its states, a blank sprite and the projectiles' sounds. */
        static T BuildProjectile<T>(string name, FighterStates states, FHitData hitData, bool canBeHit, Action<T, EHHitbox> setup) where T : EHBaseProjectile
        {
            T projectile;
            using (Engine.AssetScope())
            {
                GameObject go = Editor.Object(name);
                go.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { name = name + "_Animator", animationClips = states.Clips.ToArray() };
                projectile = go.AddComponent<T>();
                EHStateMachine stateMachine = go.AddComponent<EHStateMachine>();
                stateMachine.Set("StateMachineJson", states.ToJson(states.States[0].name));
                stateMachine.Set("AllValidStates", states.States);
                go.AddComponent<EHPhysics2D>().Set("UseGravity", false);
                go.AddComponent<EHAttackComponent>().Set("DefaultHitData", hitData).Set("DefaultHitFX", GetVisualFX());
                go.AddComponent<EHHitboxComponent>();
                GameObject hitbox = Editor.Object("Hitbox", go.transform);
                hitbox.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
                EHHitbox box = hitbox.AddComponent<EHHitbox>().Set("hitboxType", EHHitbox.EHitboxType.Hitbox);
                if (canBeHit)
                {
                    GameObject hurtbox = Editor.Object("Hurtbox", go.transform);
                    hurtbox.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
                    hurtbox.AddComponent<EHHitbox>().Set("hitboxType", EHHitbox.EHitboxType.Hurtbox);
                    go.AddComponent<EHDamageableComponent>().Set("MaxHealth", 1000);
                }
                go.AddComponent<EHEffectManagerComponent>();
                go.AddComponent<AudioSource>();
                go.AddComponent<EHAudioActorComponent>().Set("SoundFXList", GetSounds());
                SpriteRenderer sprite = Editor.Object(name + "Sprite", go.transform).AddComponent<SpriteRenderer>();
                sprite.sprite = Editor.Sprite(name);
                setup(projectile, box);
                states.BindEvents(stateMachine);
            }
            return projectile;
        }

        /** Ina's states. */
        static void AddInaStates(FighterStates states)
        {
            Transition[][] specials =
            {
                Special(states, "Super", "DoubleQCF", 2, "OnBeginInaSuper", "LightPress"),
                Special(states, "Tentacle", "QCF", button: "LightPress"),
                new[] { FighterStates.On("TentacleMedium", "QCF", "MediumPress"), FighterStates.On("PortalExplode", "QCB", "LightPress") },
                Special(states, "Portal", "QCB"),
                Special(states, "Tako", "DoubleD"),
            };

            // The tentacle rows: Light, Medium (a state of its own) and EX, each starting its row of tentacles.
            AnimationClip medium = states.Add("TentacleMedium", 0.5f, false, FighterStates.AtEnd("Idle"));
            states.Movement(medium, EHMovementComponent.EMovementState.Walking, 0f, false);
            states.Event(states.Clip("Tentacle"), 4, null, "OnInaTentacleAttackLight");
            states.Event(medium, 4, null, "OnInaTentacleAttackMedium");
            states.Event(states.Clip("TentacleEX"), 4, null, "OnInaTentacleAttackEX");

            // The portal: placed 2 ahead on frame 6; down, down-back, back + Light explodes all placed portals.
            states.Event(states.Clip("Portal"), 6, typeof(EHProjectileLaunchComponent), "OnLaunchProjectile", 0);
            states.Event(states.Clip("PortalEX"), 6, typeof(EHProjectileLaunchComponent), "OnLaunchProjectile", 0);
            AnimationClip explode = states.Add("PortalExplode", 0.3f, false, FighterStates.AtEnd("Idle"));
            states.Movement(explode, EHMovementComponent.EMovementState.Walking, 0f, false);
            states.Event(explode, 2, null, "OnExplodeAllPortals");

            // The tako: sent out 2 ahead on frame 6.
            states.Event(states.Clip("Tako"), 6, typeof(EHProjectileLaunchComponent), "OnLaunchProjectile", 1);
            states.Event(states.Clip("TakoEX"), 6, typeof(EHProjectileLaunchComponent), "OnLaunchProjectile", 1);

            // The super: once the camera has zoomed in, her hitbox is on from frame 25 to 29 and hits for 2500.
            states.Hits(states.Clip("Super"), 25, 29, Hit(2500, 4f, 40, 8, EAttackHeight.Mid));

            AddCommonStates(states, specials);
        }

        /** Ina's portal: it stays where it is placed, turning, and hits for 300; exploding it hits for 1000; either way it
         * closes and goes back to the pool. */
        static EHInaPortal GetInaPortal()
        {
            return Cache.Get("InaPortal", () =>
            {
                FighterStates states = new FighterStates("InaPortal");
                states.Add("Open", 1f, true, FighterStates.On("Close", "Destroy"), FighterStates.On("Explode", "Explode"));
                AnimationClip close = states.Add("Close", 0.25f, false, FighterStates.AtEnd("Open"));
                states.Event(close, 10, typeof(EHInaPortal), "OnDespawnPortal");
                AnimationClip explode = states.Add("Explode", 0.25f, false, FighterStates.AtEnd("Open"));
                states.Event(explode, 10, typeof(EHInaPortal), "OnDespawnPortal");
                return BuildProjectile<EHInaPortal>("InaPortal", states, Hit(300, 2f, 16, 4, EAttackHeight.Mid), false, (portal, hitbox) => portal
                    .Set("LaunchSpeed", 0f)
                    .Set("IdleHitData", Hit(300, 2f, 16, 4, EAttackHeight.Mid))
                    .Set("ExplodeHitData", Hit(1000, 4f, 24, 6, EAttackHeight.Mid))
                    .Set("RotationSpeed", 180f));
            });
        }

        /** Ina's tako, its boxes half a unit up from its feet: it drops to the ground and walks on at 3 a second, touching
         * for 200; within 1.5 of the opponent it stops and lunges, hitting for 800, and goes back to the pool. It has 800
         * health: when that runs out, it is knocked up and away, falls through the floor and goes. */
        static EHTako GetInaTako()
        {
            return Cache.Get("InaTako", () =>
            {
                FighterStates states = new FighterStates("InaTako");
                AnimationClip walk = states.Add("Walk", 1f, true, FighterStates.On("Dead", "IsDead"), FighterStates.On("Attack", "Attack"));
                AnimationClip attack = states.Add("Attack", 0.5f, false, FighterStates.On("Dead", "IsDead"), FighterStates.AtEnd("Walk"));
                AnimationClip dead = states.Add("Dead", 1f, true);
                foreach ((AnimationClip clip, float on) in new[] { (walk, 1f), (attack, 1f), (dead, 0f) })
                {
                    states.Curve(clip, "Hitbox", "GameObject", "m_IsActive", on);
                    states.Curve(clip, "Hurtbox", "GameObject", "m_IsActive", on);
                }
                states.Curve(walk, "Hitbox", "Transform", "m_LocalPosition.x", 0f);
                states.Curve(attack, "Hitbox", "Transform", "m_LocalPosition.x", new AnimationCurve(Step(0f, 0f), Step(10 / 60f, 1f)));
                states.Event(attack, 0, typeof(EHTako), "OnStartTakoAttack");
                states.Event(attack, 29, typeof(EHTako), "OnDespawnTako");
                return BuildProjectile<EHTako>("InaTako", states, Hit(200, 1f, 12, 2, EAttackHeight.Mid), true, (tako, hitbox) =>
                {
                    tako.Set("LaunchSpeed", 3f)
                        .Set("DeadLaunchVector", new FVector2(3f, 8f))
                        .Set("DefaultHitData", Hit(200, 1f, 12, 2, EAttackHeight.Mid))
                        .Set("AttackHitData", Hit(800, 3f, 20, 6, EAttackHeight.Mid))
                        .Set("ReactivateObjects", Array.Empty<GameObject>())
                        .Set("DeactivateObjects", Array.Empty<GameObject>());
                    hitbox.transform.localPosition = new Vector3(0f, 0.5f, 0f);
                    tako.transform.Find("Hurtbox").localPosition = new Vector3(0f, 0.5f, 0f);
                    tako.GetComponent<EHPhysics2D>().Set("UseGravity", true);
                    tako.GetComponent<EHDamageableComponent>().Set("MaxHealth", 800);
                    EHBoxCollider2D collider = tako.gameObject.AddComponent<EHBoxCollider2D>();
                    collider.ColliderSize = new FVector2(0.5f, 0.5f);
                    collider.IsCharacterCollider = true;
                    collider.IgnoreWallCollision = true;
                    collider.ColliderType = EHBoxCollider2D.EColliderType.Physics;
                    tako.gameObject.AddComponent<EHMovementComponentBase>();
                });
            });
        }

        /** Ina's tentacle rows: Light two tentacles from 1.5 ahead, Medium three from 3 ahead, EX five from 1.5 ahead;
         * 1.5 apart, one every 6 frames. */
        static void SetInaAssets(EHPlayableCharacter ina)
        {
            ina.Set("LightTentacleEffect", GetTentacleEffect("LightTentacleEffect", 2, 1.5f));
            ina.Set("MedTentacleEffect", GetTentacleEffect("MedTentacleEffect", 3, 3f));
            ina.Set("EXTentacleEffect", GetTentacleEffect("EXTentacleEffect", 5, 1.5f));
        }

        static EHInaTentacleEffect GetTentacleEffect(string name, int count, float offset)
        {
            return Cache.Get(name, () => Editor.Asset<EHInaTentacleEffect>(name)
                .Set("DefaultTentacleCount", count)
                .Set("InaTentaclePrefab", GetInaTentacle())
                .Set("DefaultFrameDelay", 6)
                .Set("DelayBetweenTentacles", 6)
                .Set("DefaultSpawnOffset", offset)
                .Set("OffsetBetweenTentacles", 1.5f));
        }

        /** A tentacle: rising where it comes out for 30 frames, hitting once for 400, then back to the pool. */
        static EHBaseProjectile GetInaTentacle()
        {
            return Cache.Get("InaTentacle", () =>
            {
                FighterStates states = new FighterStates("InaTentacle");
                AnimationClip rise = states.Add("Rise", 0.5f, false, FighterStates.AtEnd("Rise"));
                states.Event(rise, 29, typeof(EHBaseProjectile), "OnBeginDespawnProjectile");
                return BuildProjectile<EHBaseProjectile>("InaTentacle", states, Hit(400, 1f, 16, 2, EAttackHeight.Mid), false, (tentacle, hitbox) =>
                {
                    tentacle.Set("LaunchSpeed", 0f).Set("SetDirectionOfOwner", true);
                    hitbox.transform.localPosition = new Vector3(0f, 1f, 0f);
                    hitbox.transform.localScale = new Vector3(1f, 2f, 1f);
                });
            });
        }

        /** Gura's states. */
        static void AddGuraStates(FighterStates states)
        {
            Transition[][] specials =
            {
                // The super: the motion with Light and Special pressed together, as for a grab.
                Special(states, "SakamataStrike", "QCF", 2, "OnGreatSakamataStrike", "Grab"),
                Special(states, "Trident", "QCF"),
                Special(states, "DodgeRoll", "QCB"),
            };

            // The trident: held up from frame 2 (Gura hanging still) while Special is held, thrown when it is let go.
            foreach (string trident in new[] { "Trident", "TridentEX" })
            {
                AnimationClip clip = states.Clip(trident);
                states.Event(clip, 0, null, "OnBeginTridentCharge");
                states.Event(clip, 0, null, "OnTridentAttackStart");
                states.Event(clip, 2, typeof(EHProjectileLaunchComponent), "OnLaunchProjectile", 0);
            }

            // The dodge roll: rolling forward at the roll's speed (the EX spends a bar first) for 20 frames, then stopped.
            foreach (string roll in new[] { "DodgeRoll", "DodgeRollEX" })
            {
                AnimationClip clip = states.Clip(roll);
                states.Curve(clip, "", "EHMovementComponent", "AnimMovementState", AnimationCurve.Constant(0f, clip.length, (float)EHMovementComponent.EMovementState.Custom));
                states.Curve(clip, "", "EHMovementComponent", "AnimHorizontalSpeed", new AnimationCurve(Step(0f, 1f), Step(20 / 60f, 0f)));
                states.ClearEvents(clip);
                states.Event(clip, 0, null, roll == "DodgeRoll" ? "OnBeginDodgeRoll" : "OnBeginDodgeRollEX");
                states.Event(clip, 20, null, "OnEndDodgeRoll");
            }

            AddCommonStates(states, specials);
        }

        /** Gura's assets: the trident hold (half gravity, standing still, for 30 frames). */
        static void SetGuraAssets(EHPlayableCharacter gura)
        {
            gura.Set("GuraTridentHoldEffect", Cache.Get("GuraTridentHoldEffect", () => Editor.Asset<EHTridentHoldEffect>("GuraTridentHoldEffect")
                .Set("AdjustedGravityScale", 0.5f)
                .Set("DurationFrames", 30)));
        }

        /** Gura's trident: held 10 frames at least, turning toward the opponent while held, thrown at 10 a second; held 30
         * frames or more it flies half as fast again and hits for 1200, else for 600. */
        static EHGuraTrident GetGuraTrident()
        {
            return Cache.Get("GuraTrident", () =>
            {
                FighterStates states = new FighterStates("GuraTrident");
                states.Add("Fly", 1f, true);
                return BuildProjectile<EHGuraTrident>("GuraTrident", states, Hit(600, 2f, 16, 4, EAttackHeight.Mid), false, (trident, hitbox) =>
                {
                    GameObject container = Editor.Object("HitboxContainer", trident.transform, false);
                    hitbox.transform.SetParent(container.transform);
                    SpriteRenderer outline = Editor.Object("GuraTridentOutline", trident.transform).AddComponent<SpriteRenderer>();
                    outline.sprite = Editor.Sprite("GuraTridentOutline");
                    outline.material = new Material { name = "Outline" };
                    TrailRenderer trail = Editor.Object("GuraTridentTrail", trident.transform, false).AddComponent<TrailRenderer>();
                    trident.Set("LaunchSpeed", 10f)
                        .Set("MinimumTimeBeforeLaunch", 10)
                        .Set("FollowSpeed", 0.2f)
                        .Set("OutlineSpriteRenderer", outline)
                        .Set("TridentTrail", trail)
                        .Set("HitboxContainer", container)
                        .Set("SpeedData", new[]
                        {
                            new FTridentSpeedData { FramesHeld = 30, SpeedScale = 1.5f, HitData = Hit(1200, 3f, 20, 6, EAttackHeight.Mid) },
                            new FTridentSpeedData { FramesHeld = 0, SpeedScale = 1f, HitData = Hit(600, 2f, 16, 4, EAttackHeight.Mid) },
                        });
                });
            });
        }

        /** Gura's super: as the others', and once the camera has zoomed in, the great strike rises where she stands. */
        static EHSuperAttackEffect GetGuraSuperEffect()
        {
            return Cache.Get("GreatSakamataStrikeEffect", () => UnityEngine.Object.Instantiate(GetSuperEffect())
                .Set("ProjectileToLaunch", GetGreatSakamataStrike()));
        }

        /** The great strike: a big hitbox ahead of Gura for 40 frames, hitting once for 2500, then back to the pool. */
        static EHGreatSakamataStrike GetGreatSakamataStrike()
        {
            return Cache.Get("GreatSakamataStrike", () =>
            {
                FighterStates states = new FighterStates("GreatSakamataStrike");
                AnimationClip strike = states.Add("Strike", 1f, false, FighterStates.AtEnd("Strike"));
                states.Event(strike, 40, typeof(EHBaseProjectile), "OnBeginDespawnProjectile");
                return BuildProjectile<EHGreatSakamataStrike>("GreatSakamataStrike", states, Hit(2500, 4f, 40, 8, EAttackHeight.Mid), false, (strikeProjectile, hitbox) =>
                {
                    strikeProjectile.Set("LaunchSpeed", 0f).Set("SetDirectionOfOwner", true);
                    hitbox.transform.localPosition = new Vector3(2f, 1.5f, 0f);
                    hitbox.transform.localScale = new Vector3(3f, 3f, 1f);
                });
            });
        }

        /** A special move: a plain state entered from the ground by its motion and button (Special unless named), and back
         * to standing at its end; a super (bars > 0) needs that many meter bars and calls the character's super event as it starts. The
         * transitions into it come first, its EX form (the motion with Heavy held, one bar) before it. */
        static Transition[] Special(FighterStates states, string name, string motion, int bars = 0, string superEvent = null, string button = "SpecialPress")
        {
            AnimationClip clip = states.Add(name, 0.5f, false, FighterStates.AtEnd("Idle"));
            states.Movement(clip, EHMovementComponent.EMovementState.Walking, 0f, false);
            Transition special = FighterStates.On(name, motion, button);
            if (bars > 0)
            {
                states.Event(clip, 0, null, superEvent);
                special.Conditions = Concat(special.Conditions, FighterStates.If(name, "EXBars", EConditionType.Greater, bars - 1f).Conditions);
                return new[] { special };
            }
            AnimationClip ex = states.Add(name + "EX", 0.5f, false, FighterStates.AtEnd("Idle"));
            states.Movement(ex, EHMovementComponent.EMovementState.Walking, 0f, false);
            states.Event(ex, 0, typeof(EHPlayableCharacter), "OnBeginEXMove", 1);
            Transition exTransition = FighterStates.On(name + "EX", motion, button);
            exTransition.Conditions = Concat(exTransition.Conditions, new[]
            {
                FighterStates.If(name, "Heavy", EConditionType.Equal, 1f).Conditions[0],
                FighterStates.If(name, "EXBars", EConditionType.Greater, 0f).Conditions[0],
            });
            return new[] { exTransition, special };
        }

        /** The moves every character shares. On the ground: standing (the default state), walking forward and back,
         * crouching, jumping, the dash and back dash, the light, medium and heavy attacks standing (mid) and crouching
         * (low); in the air: falling, the double jump (the jump again), the air dashes and the air attacks (overhead); and
         * the hitstun and the win pose; the block and push-block, the grab, throw and throw break, and the burst. The
         * character's specials come first among the ground moves. Each clip sets the movement fields (a standing, walking
         * or crouching clip is free to turn toward the opponent, and to block) and keeps the hitboxes off but in an attack. */
        static void AddCommonStates(FighterStates states, params Transition[][] specials)
        {
            List<Transition> specialTransitions = new List<Transition>();
            foreach (Transition[] special in specials)
            {
                specialTransitions.AddRange(special);
            }
            Transition[] ground = Concat(specialTransitions.ToArray(), new[]
            {
                FighterStates.On("Grab", "Grab"),
                FighterStates.On("Jump", "Jump"), FighterStates.On("Dash", "DashF"), FighterStates.On("BackDash", "DashB"),
                FighterStates.On("Light", "LightPress"), FighterStates.On("Medium", "MediumPress"), FighterStates.On("Heavy", "HeavyPress"),
                FighterStates.If("Crouch", "VInput", EConditionType.Lesser, 0f),
                FighterStates.If("WalkForward", "HInput", EConditionType.Equal, 1f),
                FighterStates.If("WalkBack", "HInput", EConditionType.Equal, -1f),
                FighterStates.If("Fall", "IsInAir", EConditionType.Equal, 1f),
            });
            Transition[] air =
            {
                FighterStates.On("Jump", "Jump"), FighterStates.On("AirDash", "DashF"), FighterStates.On("AirBackDash", "DashB"),
                FighterStates.On("AirLight", "LightPress"), FighterStates.On("AirMedium", "MediumPress"), FighterStates.On("AirHeavy", "HeavyPress"),
            };
            Transition[] crouch =
            {
                FighterStates.On("CrouchLight", "LightPress"), FighterStates.On("CrouchMedium", "MediumPress"), FighterStates.On("CrouchHeavy", "HeavyPress"),
            };

            states.Movement(states.Add("Idle", 1f, true, ground), EHMovementComponent.EMovementState.Walking, 0f, true);
            states.Movement(states.Add("WalkForward", 1f, true, Except(ground, "WalkForward", FighterStates.If("Idle", "HInput", EConditionType.NotEqual, 1f))),
                EHMovementComponent.EMovementState.Walking, 1f, true);
            states.Movement(states.Add("WalkBack", 1f, true, Except(ground, "WalkBack", FighterStates.If("Idle", "HInput", EConditionType.NotEqual, -1f))),
                EHMovementComponent.EMovementState.BackWalk, -1f, true);
            states.Movement(states.Add("Crouch", 1f, true, Concat(crouch, Except(ground, "Crouch", FighterStates.If("Idle", "VInput", EConditionType.Greater, -1f)))),
                EHMovementComponent.EMovementState.Walking, 0f, true);

            AnimationClip dash = states.Add("Dash", 0.25f, false, FighterStates.AtEnd("Idle"));
            states.Movement(dash, EHMovementComponent.EMovementState.DashForward, 1f, false);
            states.Event(dash, 0, typeof(EHMovementComponent), "OnStandingForwardDash");
            AnimationClip backDash = states.Add("BackDash", 0.25f, false, FighterStates.AtEnd("Idle"));
            states.Movement(backDash, EHMovementComponent.EMovementState.DashBack, -1f, false);
            states.Event(backDash, 0, typeof(EHMovementComponent), "OnStandingBackDash");

            AnimationClip jump = states.Add("Jump", 0.1f, false, FighterStates.AtEnd("Fall"));
            states.Movement(jump, EHMovementComponent.EMovementState.Walking, 0f, false);
            states.Event(jump, 0, typeof(EHMovementComponent), "OnJump");
            states.Movement(states.Add("Fall", 1f, true, Concat(air, new[] { FighterStates.If("Idle", "IsInAir", EConditionType.Equal, 0f) })),
                EHMovementComponent.EMovementState.Walking, 0f, false);
            AnimationClip airDash = states.Add("AirDash", 0.25f, false, FighterStates.AtEnd("Fall"));
            states.Movement(airDash, EHMovementComponent.EMovementState.Walking, 0f, false);
            states.Event(airDash, 0, typeof(EHMovementComponent), "OnAirDashForward");
            AnimationClip airBackDash = states.Add("AirBackDash", 0.25f, false, FighterStates.AtEnd("Fall"));
            states.Movement(airBackDash, EHMovementComponent.EMovementState.Walking, 0f, false);
            states.Event(airBackDash, 0, typeof(EHMovementComponent), "OnAirDashBack");

            // A standing attack that hits (HitConfirm) chains into the next press: Light into Light or Medium, Medium into Heavy.
            Transition lightChain = FighterStates.On("Light", "HitConfirm", "LightPress");
            Transition mediumChain = FighterStates.On("Medium", "HitConfirm", "MediumPress");
            Transition heavyChain = FighterStates.On("Heavy", "HitConfirm", "HeavyPress");
            states.Attack("Light", 0.25f, 4, 8, Hit(500, 2f, 12, 4, EAttackHeight.Mid), lightChain, mediumChain, FighterStates.AtEnd("Idle"));
            states.Attack("Medium", 0.4f, 7, 12, Hit(800, 3f, 16, 6, EAttackHeight.Mid), heavyChain, FighterStates.AtEnd("Idle"));
            states.Attack("Heavy", 0.6f, 10, 16, Hit(1200, 4f, 20, 8, EAttackHeight.Mid), FighterStates.AtEnd("Idle"));
            states.Attack("CrouchLight", 0.25f, 4, 8, Hit(400, 2f, 12, 4, EAttackHeight.Low), FighterStates.AtEnd("Crouch"));
            states.Attack("CrouchMedium", 0.4f, 7, 12, Hit(700, 3f, 16, 6, EAttackHeight.Low), FighterStates.AtEnd("Crouch"));
            states.Attack("CrouchHeavy", 0.6f, 10, 16, Hit(1100, 4f, 20, 8, EAttackHeight.Low), FighterStates.AtEnd("Crouch"));
            Transition landed = FighterStates.If("Idle", "IsInAir", EConditionType.Equal, 0f);
            states.Attack("AirLight", 0.25f, 4, 8, Hit(400, 2f, 12, 4, EAttackHeight.Overhead), landed, FighterStates.AtEnd("Fall"));
            states.Attack("AirMedium", 0.4f, 7, 12, Hit(700, 3f, 16, 6, EAttackHeight.Overhead), landed, FighterStates.AtEnd("Fall"));
            states.Attack("AirHeavy", 0.6f, 10, 16, Hit(1100, 4f, 20, 8, EAttackHeight.Overhead), landed, FighterStates.AtEnd("Fall"));

            states.Movement(states.Add("HitStun", 1f, true, FighterStates.If("Idle", "HitStun", EConditionType.Equal, 0f)),
                EHMovementComponent.EMovementState.Walking, 0f, false);
            states.Movement(states.Add("Win", 1f, true), EHMovementComponent.EMovementState.Walking, 0f, false);

            // A blocked hit's shield stun (HitType 2): still blocking, and Special pushes the attacker away.
            states.Movement(states.Add("Block", 1f, true, FighterStates.On("PushBlock", "SpecialPress"), FighterStates.If("Idle", "HitStun", EConditionType.Equal, 0f)),
                EHMovementComponent.EMovementState.Walking, 0f, true);
            AnimationClip pushBlock = states.Add("PushBlock", 0.25f, false, FighterStates.AtEnd("Idle"));
            states.Movement(pushBlock, EHMovementComponent.EMovementState.Walking, 0f, false);
            states.Event(pushBlock, 0, typeof(EHCharacterAttackComponent), "OnStartPushBlock");

            // The grab reaches a grounded opponent; once it holds (HitConfirm) the throw hits. The one held (HitType 3)
            // breaks it with Light + Special before the throw lands, and the thrower is pushed away.
            states.Attack("Grab", 0.3f, 2, 6, Hit(0, 0f, 0, 0, EAttackHeight.Mid, EAttackType.Grab), FighterStates.On("Throw", "HitConfirm"), FighterStates.AtEnd("Idle"));
            states.Attack("Throw", 0.5f, 20, 24, Hit(1000, 4f, 20, 6, EAttackHeight.Mid), FighterStates.AtEnd("Idle"));
            states.Movement(states.Add("Grabbed", 0.5f, false, FighterStates.On("GrabTech", "Grab"), FighterStates.AtEnd("Idle")),
                EHMovementComponent.EMovementState.Walking, 0f, false);
            AnimationClip grabTech = states.AddGrabTech("GrabTech", 0.3f, Hit(0, 5f, 15, 0, EAttackHeight.Mid), FighterStates.AtEnd("Idle"));
            states.Movement(grabTech, EHMovementComponent.EMovementState.Walking, 0f, false);
            states.Movement(states.Add("GrabBreak", 0.3f, false, FighterStates.AtEnd("Idle")), EHMovementComponent.EMovementState.Walking, 0f, false);

            // All four buttons with the burst gauge full, from anything.
            AnimationClip burst = states.Add("Burst", 0.5f, false, FighterStates.AtEnd("Idle"));
            states.Movement(burst, EHMovementComponent.EMovementState.Walking, 0f, false);
            states.Event(burst, 0, typeof(EHPlayableCharacter), "OnCharacterBurst");

            states.AnyState(FighterStates.On("Win", "Win"), FighterStates.On("Burst", "Burst"),
                FighterStates.WasHit("Block", 2), FighterStates.WasHit("Grabbed", 3), FighterStates.On("HitStun", "WasHit"));
        }

        /** An attack's hit data: its damage, the push back along the ground (up and back in the air), the hitstun, the
         * hit-freeze, the height it must be blocked at and its type (a grab). */
        static FHitData Hit(int damage, float knockback, int hitStunFrames, int hitFreezeFrames, EAttackHeight height, EAttackType type = EAttackType.Normal)
        {
            return new FHitData
            {
                Damage = damage,
                Knockback = new Vector2(knockback, 0f),
                BlockedKnockback = new Vector2(knockback / 2f, 0f),
                InAirKnockback = new Vector2(knockback, 4f),
                HitStunFrames = hitStunFrames,
                TechStunFrames = hitStunFrames,
                ShieldStunFrames = hitStunFrames / 2,
                HitFreezeFrames = hitFreezeFrames,
                AttackHeight = height,
                AttackType = type,
            };
        }

        static Keyframe Step(float time, float value)
        {
            return new Keyframe(time, value, float.PositiveInfinity, float.PositiveInfinity);
        }

        static T[] Concat<T>(T[] first, T[] then)
        {
            List<T> all = new List<T>(first);
            all.AddRange(then);
            return all.ToArray();
        }

        /** The transitions but the one into the state itself, then the state's own way out. */
        static Transition[] Except(Transition[] transitions, string state, Transition exit)
        {
            List<Transition> kept = new List<Transition>();
            foreach (Transition transition in transitions)
            {
                if (transition.StateName != state)
                {
                    kept.Add(transition);
                }
            }
            kept.Add(exit);
            return kept.ToArray();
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
                character.Set("EXEffect", GetEXEffect());
                if (type == ECharacterType.Kiara)
                {
                    SetKiaraAssets(character, states);
                    Transform launchPoint = Editor.Object("LaunchPoint", go.transform).transform;
                    launchPoint.localPosition = new Vector3(1f, 1f, 0f);
                    go.AddComponent<EHProjectileLaunchComponent>().LaunchPointTransforms = new[] { launchPoint };
                    go.GetComponent<EHProjectileLaunchComponent>().Set("ValidProjectilePrefabs", new EHBaseProjectile[] { GetKiaraFireBall() });
                }
                if (type == ECharacterType.Ina)
                {
                    SetInaAssets(character);
                    Transform launchPoint = Editor.Object("LaunchPoint", go.transform).transform;
                    launchPoint.localPosition = new Vector3(2f, 1f, 0f);
                    go.AddComponent<EHProjectileLaunchComponent>().LaunchPointTransforms = new[] { launchPoint };
                    go.GetComponent<EHProjectileLaunchComponent>().Set("ValidProjectilePrefabs", new EHBaseProjectile[] { GetInaPortal(), GetInaTako() });
                }
                if (type == ECharacterType.Gura)
                {
                    SetGuraAssets(character);
                    Transform launchPoint = Editor.Object("LaunchPoint", go.transform).transform;
                    launchPoint.localPosition = new Vector3(1f, 1.5f, 0f);
                    go.AddComponent<EHProjectileLaunchComponent>().LaunchPointTransforms = new[] { launchPoint };
                    go.GetComponent<EHProjectileLaunchComponent>().Set("ValidProjectilePrefabs", new EHBaseProjectile[] { GetGuraTrident() });
                }
                character.Set(type == ECharacterType.Kiara ? "KiaraSuperEffect" : type == ECharacterType.Ina ? "SuperAttackEffect" : "GreatSakamataStrikeEffect", type == ECharacterType.Gura ? GetGuraSuperEffect() : GetSuperEffect());

                EHStateMachine stateMachine = go.AddComponent<EHStateMachine>();
                stateMachine.Set("StateMachineJson", states.ToJson());
                stateMachine.Set("AllValidStates", states.States);

                // What the editor's OnValidate computes from the jump height (3) and apex time (0.4 s): g = 2H/T².
                go.AddComponent<EHPhysics2D>().GravityScale = 37.5f / 9.8f;
                EHBoxCollider2D collider = go.AddComponent<EHBoxCollider2D>();
                collider.ColliderSize = new FVector2(1f, 2f);
                collider.IsCharacterCollider = true;
                collider.ColliderType = EHBoxCollider2D.EColliderType.Physics;
                go.AddComponent<EHMovementComponent>()
                    .Set("JumpHeight", 3f)
                    .Set("JumpApexTime", 0.4f)
                    .Set("JumpVelocity", 15f)
                    .Set("JumpAcceleration", 37.5f / 9.8f)
                    .Set("DashForwardEffect", GetDashEffect("DashForwardEffect", 10f, 4f))
                    .Set("DashBackEffect", GetDashEffect("DashBackEffect", -8f, -3f));
                go.AddComponent<TInput>();

                EHCharacterAttackComponent attack = go.AddComponent<EHCharacterAttackComponent>();
                Transform grabPivot = Editor.Object("GrabPivot", go.transform).transform;
                grabPivot.localPosition = new Vector3(1f, 1f, 0f);
                attack.Set("GrabPivot", grabPivot);
                attack.Set("PushBlockKnockback", GetPushBlockKnockback());
                go.AddComponent<TDamage>();

                go.AddComponent<EHHitboxComponent>();
                GameObject hurtbox = Editor.Object("Hurtbox", go.transform);
                hurtbox.transform.localPosition = new Vector3(0f, 1f, 0f);
                hurtbox.transform.localScale = new Vector3(1f, 2f, 1f);
                hurtbox.AddComponent<EHHitbox>().Set("hitboxType", EHHitbox.EHitboxType.Hurtbox);
                GameObject hitbox = Editor.Object("Hitbox", go.transform, false);
                hitbox.transform.localPosition = new Vector3(1.5f, 1f, 0f);
                hitbox.transform.localScale = new Vector3(2f, 1f, 1f);
                hitbox.AddComponent<EHHitbox>().Set("hitboxType", EHHitbox.EHitboxType.Hitbox);
                GameObject airHitbox = Editor.Object("AirHitbox", go.transform, false);
                airHitbox.transform.localPosition = new Vector3(1f, -0.5f, 0f);
                airHitbox.AddComponent<EHHitbox>().Set("hitboxType", EHHitbox.EHitboxType.Hitbox);

                go.AddComponent<EHEffectManagerComponent>();
                go.AddComponent<AudioSource>();
                go.AddComponent<EHAudioActorComponent>().Set("SoundFXList", GetSounds());
                go.AddComponent<EHCharacterPalette>();

                SpriteRenderer sprite = Editor.Object(title + "Sprite", go.transform).AddComponent<SpriteRenderer>();
                sprite.sprite = Editor.Sprite(title);
                sprite.material = new Material { name = "PaletteSwap" };
                Editor.Object("Shadow", go.transform).AddComponent<EHCharacterShadow>();
                states.BindEvents(stateMachine);
            }
            Cache.Get(id + "_AttackTable", () => states.AttackTable(id + "_AttackTable"));
            return character;
        }

        /** The sounds a hit plays, blank: a hit taken and a hit blocked; and the fireball's burn and the trident's release. */
        static List<EHAudioSoundFX> GetSounds()
        {
            return Cache.Get("FighterSounds", () =>
            {
                List<EHAudioSoundFX> sounds = new List<EHAudioSoundFX>();
                foreach (string id in new[] { "HitConfirm", "HitBlock", "burn", "trirelease" })
                {
                    EHAudioSoundFX sound = Editor.Asset<EHAudioSoundFX>(id);
                    sound.Set("audioId", id);
                    sound.Set("AudioClipList", Editor.NewOfFieldType(sound, "AudioClipList"));
                    sounds.Add(sound);
                }
                return sounds;
            });
        }

        /** The push a push-block gives the attacker: along the ground for 10 frames. */
        static EHKnockbackEffect GetPushBlockKnockback()
        {
            return Cache.Get("PushBlockKnockback", () => Editor.Asset<EHKnockbackEffect>("PushBlockKnockback")
                .Set("KnockbackVelocity", new FVector2(8f, 0f))
                .Set("DurationFrames", 10));
        }

        /** An EX move's look: an outline on the character and two fading copies trailing it while the move's state
         * plays. The effect's Awake copies SpriteRef, so the asset is woken with its fields already set, as Unity loads it. */
        static EHSpecialEffect GetEXEffect()
        {
            return Cache.Get("EXEffect", () =>
            {
                using (Engine.AssetScope())
                {
                    SpriteRenderer sprite = Editor.Object("EXSprite", null, false).AddComponent<SpriteRenderer>();
                    EHSpecialEffect loaded = ((EHSpecialEffect)Activator.CreateInstance(typeof(EHSpecialEffect), true))
                        .Set("OutlineMat", new Material { name = "Outline" })
                        .Set("SolidColorMat", new Material { name = "SolidColor" })
                        .Set("SpriteRef", sprite)
                        .Set("DelayBetweenSprites", 10)
                        .Set("ShowFadedAfterEffect", true)
                        .Set("OutlineColor", Color.cyan);
                    EHSpecialEffect effect = UnityEngine.Object.Instantiate(loaded);
                    effect.name = "EXEffect";
                    return effect;
                }
            });
        }

        /** A super's start: the others freeze while the camera zooms in on the user for 30 frames, with the cinematic UI,
         * the super's effect shows and the camera zooms back out over 20. */
        static EHSuperAttackEffect GetSuperEffect()
        {
            return Cache.Get("SuperAttackEffect", () => Editor.Asset<EHSuperAttackEffect>("SuperAttackEffect")
                .Set("FramesForIntro", 30)
                .Set("FramesForEndIntro", 20)
                .Set("SuperFX", GetVisualFX())
                .Set("FXSpawnPoint", new FVector2(0f, 1f))
                .Set("MaxZoomSize", 0.6f)
                .Set("CameraOffset", new FVector2(0f, 1f))
                .Set("ZoomInCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f))
                .Set("ZoomOutCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f)));
        }

        /** An air dash: launched at the max speed, easing to the min over its 15 frames, rising a little. */
        static EHDashEffect GetDashEffect(string name, float maxSpeed, float minSpeed)
        {
            return Cache.Get(name, () => Editor.Asset<EHDashEffect>(name)
                .Set("DashCurve", AnimationCurve.Linear(0f, 1f, 1f, 0f))
                .Set("MaxDashSpeed", maxSpeed)
                .Set("MinDashSpeed", minSpeed)
                .Set("LaunchSpeed", 2f)
                .Set("DurationFrames", 15));
        }

        /** What a character's states are made of: the JSON state machine, an EHState asset per state and its clips. */
        sealed class FighterStates
        {
            readonly string Title;
            readonly List<State> JsonStates = new List<State>();
            readonly List<Transition> AnyTransitions = new List<Transition>();
            readonly List<(AnimationClip Clip, int Frame, Type Component, string Method, int? Argument)> Events = new List<(AnimationClip, int, Type, string, int?)>();
            readonly List<EHHitDataRow> Rows = new List<EHHitDataRow>();
            public readonly List<EHState> States = new List<EHState>();
            public readonly List<AnimationClip> Clips = new List<AnimationClip>();

            public FighterStates(string title)
            {
                Title = title;
            }

            /** A state with one clip; the clip's name is the character's title and the state's name. */
            public AnimationClip Add(string name, float length, bool looping, params Transition[] transitions)
            {
                return Add<EHState>(name, length, looping, transitions);
            }

            AnimationClip Add<TState>(string name, float length, bool looping, params Transition[] transitions) where TState : EHState
            {
                AnimationClip clip = new AnimationClip { name = Title + "_" + name, length = length, isLooping = looping, wrapMode = looping ? WrapMode.Loop : WrapMode.Once };
                EHClipData clipData = new EHClipData()
                    .Set("Clips", new[] { clip })
                    .Set("PropertyOffset", "")
                    .Set("ExitTransitions", Array.Empty<Transition>());
                EHState state = Editor.Asset<TState>(name);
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

            /** The movement fields a clip sets: the movement state, the speed along the facing (-1 back … 1 forward) and
             * whether the character may turn toward the opponent (and then block, holding back); the named hitbox is on from frame hitFrom to hitTo, the
             * others off. */
            public void Movement(AnimationClip clip, EHMovementComponent.EMovementState state, float speed, bool canTurn, int hitFrom = 0, int hitTo = 0, string hitbox = "")
            {
                Curve(clip, "", "EHMovementComponent", "AnimMovementState", (float)state);
                Curve(clip, "", "EHMovementComponent", "AnimHorizontalSpeed", speed);
                Curve(clip, "", "EHMovementComponent", "AnimCanChangeDirections", canTurn ? 1f : 0f);
                Curve(clip, "", "EHCharacterDamageableComponent", "AnimCanBlock", canTurn ? 1f : 0f);
                foreach (string box in new[] { "Hitbox", "AirHitbox" })
                {
                    AnimationCurve active = box == hitbox
                        ? new AnimationCurve(Step(0f, 0f), Step(hitFrom / 60f, 1f), Step(hitTo / 60f, 0f))
                        : AnimationCurve.Constant(0f, clip.length, 0f);
                    clip.Curves.Add(new AnimationClipCurve { Path = box, Component = "GameObject", Field = "m_IsActive", Curve = active });
                }
            }

            /** The state's clip, by the state's name. */
            public AnimationClip Clip(string name)
            {
                return Clips.Find(clip => clip.name == Title + "_" + name);
            }

            /** A field that the clip sets along the curve, in place of what it set before. */
            public void Curve(AnimationClip clip, string path, string component, string field, AnimationCurve curve)
            {
                clip.Curves.RemoveAll(c => c.Path == path && c.Component == component && c.Field == field);
                clip.Curves.Add(new AnimationClipCurve { Path = path, Component = component, Field = field, Curve = curve });
            }

            /** The state's hitbox on from frame hitFrom to hitTo, and its row in the attack table. */
            public void Hits(AnimationClip clip, int hitFrom, int hitTo, FHitData hitData)
            {
                Curve(clip, "Hitbox", "GameObject", "m_IsActive", new AnimationCurve(Step(0f, 0f), Step(hitFrom / 60f, 1f), Step(hitTo / 60f, 0f)));
                Rows.Add(new EHHitDataRow
                {
                    Id = clip.name,
                    AttackClip = clip,
                    HitDataList = new[] { new FHitDataTime { NormalizeTimeForHit = 0f, HitData = hitData } },
                });
            }

            /** Ways out of the state taken before those it has. */
            public void Exits(string name, params Transition[] transitions)
            {
                State state = JsonStates.Find(s => s.StateName == name);
                state.Transitions = Concat(transitions, state.Transitions);
            }

            public void ClearEvents(AnimationClip clip)
            {
                Events.RemoveAll(e => e.Clip == clip);
            }

            /** The held side's throw break: a grab tech state, its row (the push given to the thrower) in the attack table. */
            public AnimationClip AddGrabTech(string name, float length, FHitData hitData, params Transition[] transitions)
            {
                AnimationClip clip = Add<EHStateGrabTech>(name, length, false, transitions);
                Rows.Add(new EHHitDataRow
                {
                    Id = clip.name,
                    AttackClip = clip,
                    HitDataList = new[] { new FHitDataTime { NormalizeTimeForHit = 0f, HitData = hitData } },
                });
                return clip;
            }

            /** An attack: an attack state with its ways out, its hitbox (the air hitbox, below the character, for an air
             * attack) on from frame hitFrom to hitTo, and its row in the attack table. */
            public void Attack(string name, float length, int hitFrom, int hitTo, FHitData hitData, params Transition[] transitions)
            {
                AnimationClip clip = Add<EHStateAttack>(name, length, false, transitions);
                Movement(clip, EHMovementComponent.EMovementState.Walking, 0f, false, hitFrom, hitTo, name.StartsWith("Air") ? "AirHitbox" : "Hitbox");
                Rows.Add(new EHHitDataRow
                {
                    Id = clip.name,
                    AttackClip = clip,
                    HitDataList = new[] { new FHitDataTime { NormalizeTimeForHit = 0f, HitData = hitData } },
                });
            }

            public EHCharacterAttackTable AttackTable(string name)
            {
                EHCharacterAttackTable table = Editor.Asset<EHCharacterAttackTable>(name);
                table.HitConfirmFX = GetVisualFX();
                table.Set("Rows", Rows.ToArray());
                return table;
            }

            /** An animation event: the component's method (the character's own when no component is named), called
             * with the fixed argument if one is given when the clip reaches the frame. */
            public void Event(AnimationClip clip, int frame, Type component, string method, int? argument = null)
            {
                Events.Add((clip, frame, component ?? typeof(EHPlayableCharacter), method, argument));
            }

            /** Wires the events to the prefab's components, as the editor keeps them on the state machine. */
            public void BindEvents(EHStateMachine stateMachine)
            {
                List<EHAnimClipEvent> clipEvents = new List<EHAnimClipEvent>();
                foreach (AnimationClip clip in Clips)
                {
                    List<FAnimationEvent> events = new List<FAnimationEvent>();
                    foreach ((AnimationClip eventClip, int frame, Type component, string method, int? argument) in Events)
                    {
                        if (eventClip == clip)
                        {
                            UnityEvent animationEvent = new UnityEvent();
                            PersistentCall call = animationEvent.AddPersistentListener(stateMachine.GetComponent(component), method);
                            call.HasArgument = argument.HasValue;
                            call.IntArgument = argument ?? 0;
                            events.Add(new FAnimationEvent { EventFrame = frame, AnimationEvent = animationEvent });
                        }
                    }
                    if (events.Count > 0)
                    {
                        events.Sort((a, b) => a.EventFrame.CompareTo(b.EventFrame));
                        clipEvents.Add(new EHAnimClipEvent { Clip = clip, AnimationEvents = events.ToArray() });
                    }
                }
                stateMachine.Set("ClipEvents", clipEvents.ToArray());
            }

            public void AnyState(params Transition[] transitions)
            {
                AnyTransitions.AddRange(transitions);
            }

            /** A transition taken as soon as the triggers are all set. */
            public static Transition On(string state, params string[] triggers)
            {
                List<Condition> conditions = new List<Condition>();
                foreach (string trigger in triggers)
                {
                    conditions.Add(new Condition { PropertyName = trigger, ConditionType = EConditionType.Equal, Value = 1f });
                }
                return new Transition { StateName = state, Conditions = conditions.ToArray() };
            }

            /** A transition taken when a hit of the given HitType (EHitStunType) lands. */
            public static Transition WasHit(string state, int hitType)
            {
                Transition transition = On(state, "WasHit");
                transition.Conditions = new[] { new Condition { PropertyName = "HitType", ConditionType = EConditionType.Equal, Value = hitType }, transition.Conditions[0] };
                return transition;
            }

            /** A transition taken when the state's last clip has played out. */
            public static Transition AtEnd(string state)
            {
                return new Transition { StateName = state, HasExitTime = true };
            }

            /** A transition taken while a property compares to the value. */
            public static Transition If(string state, string property, EConditionType type, float value)
            {
                return new Transition
                {
                    StateName = state,
                    Conditions = new[] { new Condition { PropertyName = property, ConditionType = type, Value = value } },
                };
            }

            public TextAsset ToJson(string defaultState = "Idle")
            {
                List<AnimProperty> properties = new List<AnimProperty>();
                foreach ((string name, EPropertyType type) in Properties)
                {
                    properties.Add(new AnimProperty { PropertyName = name, PropertyType = type });
                }
                StateMachine machine = new StateMachine
                {
                    AnimProperties = properties.ToArray(),
                    DefaultState = defaultState,
                    AnyState = new State { StateName = "Any", Transitions = AnyTransitions.ToArray() },
                    States = JsonStates.ToArray(),
                    Transitions = Array.Empty<State>(),
                };
                return new TextAsset(JsonUtility.ToJson(machine)) { name = Title + "_StateMachine" };
            }
        }
    }
}
