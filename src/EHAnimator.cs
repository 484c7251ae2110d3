/*
 * Drives a Unity Animator by hand, one Tick at a time, and snapshots it for save and reload.
 * Unless DebugAnimator is set, Awake disables the Animator, so it advances only when Tick calls
 * Update with the actor's delta time. Tick also advances a normalized MotionTime parameter and
 * resets it whenever the current state changes. Triggers can be buffered for a number of ticks,
 * after which UpdateTriggerBuffers resets them. SaveStateHolder and LoadStateHolder share the
 * animatorState object, which carries the draw layer, motion time and buffered inputs between
 * calls.
 */
using System;
using System.Collections.Generic;
using VeldeTra.ProjectHolo.Core;
using UnityEngine;
using Random = UnityEngine.Random;
using static EHUtilities;

[Obsolete("Please Use EHStateMachine instead")]
public class EHAnimator : EHActorComponent, ITickable, ISerializable
{
    #region Wrapper Class

    [Serializable]
    class EHCharacterAnimatorState : EHStateHolder
    {
        public float MotionTime;
        public float MotionTimeStep;
        public int AnimationClipID;
        public EDrawLayer DrawLayer;
        public List<FAnimatorPropertyState> AnimatorPropertyStateList;
        public LinkedList<EHBufferedInput> BufferedButtonInputs;
    }

    [Serializable]
    protected class EHBufferedInput
    {
        public int AnimationId;
        public int BufferEndFrame;
    }

    private EHCharacterAnimatorState animatorState = new EHCharacterAnimatorState();
    private LinkedList<EHBufferedInput> BufferedButtonInputs = new LinkedList<EHBufferedInput>();

    #endregion
    
    private struct FAnimatorPropertyState
    {
        public AnimatorControllerParameterType PropertyType;
        public int AnimPropertyHash;
        public float FloatValue;
        public int IntValue;
        public bool BoolValue;
    }

    #region Constants
    
    private const int DefaultLayer = 8;
    private const int Character1Layer = 6;
    private const int Character2Layer = 7;
    
    
    private static readonly int Anim_MotionTime = Animator.StringToHash("MotionTime");
    #endregion

    #region Unity Callbacks

    [Header("Debug Values")]
    [SerializeField]
    private bool DebugAnimator = false;

    private Animator CharacterAnimator;
    private SpriteRenderer CharacterSprite;

    /// <summary>
    /// Setting the draw layer also moves the child sprite's GameObject onto the matching Unity
    /// layer through DrawLayerToLayer.
    /// </summary>
    private EDrawLayer DrawLayer
    {
        get { return animatorState.DrawLayer; }
        set
        {
            animatorState.DrawLayer = value;
            CharacterSprite.gameObject.layer = DrawLayerToLayer(value);
        }
    }

    public float MotionTime
    {
        get { return animatorState.MotionTime; }
        private set { animatorState.MotionTime= value; }
    }

    #endregion

    #region Unity Callbacks

    protected override void Awake()
    {
        base.Awake();
        CharacterAnimator = GetComponent<Animator>();
        CharacterSprite = GetComponentInChildren<SpriteRenderer>();
        // With the Animator disabled, Unity doesn't advance it on its own, so Tick's manual Update
        // is the only clock. In debug mode the Animator runs itself and Tick skips Update.
        CharacterAnimator.enabled = DebugAnimator;
    }

    public void Tick()
    {
        // When the actor's delta time is zero or less, motion time and the Animator stay put, but
        // the debug print and trigger countdowns still run.
        if (ActorDeltaTime > 0)
        {
            MotionTime = MotionTime + animatorState.MotionTimeStep;
            SetFloat(Anim_MotionTime, MotionTime);

            if (!DebugAnimator)
            {
                CharacterAnimator.Update(ActorDeltaTime);   
            }


            // After the update, a change in the layer-0 full path hash marks a new clip.
            // MotionTime restarts at 0 and the step becomes FixedDeltaTime divided by the clip
            // length: a fixed step of 1/60 s and a 0.5 s clip give a step of 1/30, so MotionTime
            // reaches 1 after 30 ticks. Update(0) applies the reset without advancing time.
            var currentState = CharacterAnimator.GetCurrentAnimatorStateInfo(0);
            if (animatorState.AnimationClipID != currentState.fullPathHash)
            {
                animatorState.AnimationClipID = currentState.fullPathHash;
                MotionTime = 0;
                animatorState.MotionTimeStep = EHTime.FixedDeltaTime * 1 / currentState.length;
                SetFloat(Anim_MotionTime, MotionTime);
                CharacterAnimator.Update(0);
            }
        }

        EHDebugUI.Instance.PrintMessage("MotionTime: " + MotionTime.ToString("0.000"), 0);
        UpdateTriggerBuffers();
    }

    MonoBehaviour ITickable.BaseBehaviour => this;

    #endregion

    #region ISerializable methods

    public EHStateHolder SaveStateHolder()
    {
        // Only layer 0 is recorded. Its full path hash is stored so LoadStateHolder can Play it
        // and Tick sees no clip change afterwards.
        var currentAniState = CharacterAnimator.GetCurrentAnimatorStateInfo(0);
        var AnimPropertyList = new List<FAnimatorPropertyState>();

        #region Animator Parameters

        animatorState.AnimationClipID = currentAniState.fullPathHash;
        animatorState.MotionTime = MotionTime;
        
        // Every controller parameter is captured by name hash and type. Trigger values are read
        // and restored with the bool getter and setter.
        foreach (var parameter in CharacterAnimator.parameters)
        {
            switch (parameter.type)
            {
                case AnimatorControllerParameterType.Bool:
                    AnimPropertyList.Add(new FAnimatorPropertyState()
                    {
                        PropertyType = parameter.type,
                        AnimPropertyHash = parameter.nameHash,
                        BoolValue = CharacterAnimator.GetBool(parameter.nameHash)
                    });
                    break;

                case AnimatorControllerParameterType.Trigger:
                    AnimPropertyList.Add(new FAnimatorPropertyState()
                    {
                        PropertyType = parameter.type,
                        AnimPropertyHash = parameter.nameHash,
                        BoolValue = CharacterAnimator.GetBool(parameter.nameHash)
                    });
                    break;

                case AnimatorControllerParameterType.Int:
                    AnimPropertyList.Add(new FAnimatorPropertyState()
                    {
                        PropertyType = parameter.type,
                        AnimPropertyHash = parameter.nameHash,
                        IntValue = CharacterAnimator.GetInteger(parameter.nameHash)
                    });
                    break;

                case AnimatorControllerParameterType.Float:
                    AnimPropertyList.Add(new FAnimatorPropertyState()
                    {
                        PropertyType = parameter.type,
                        AnimPropertyHash = parameter.nameHash,
                        FloatValue = CharacterAnimator.GetFloat(parameter.nameHash)
                    });
                    break;
            }
        }
        #endregion
        
        animatorState.AnimatorPropertyStateList = AnimPropertyList;
        // The buffer list is copied so later additions and removals don't change the saved list.
        animatorState.BufferedButtonInputs = new LinkedList<EHBufferedInput>(this.BufferedButtonInputs);
        
        return animatorState;
    }

    public void LoadStateHolder(EHStateHolder ReloadedState)
    {
        if(ReloadedState == null) return;
        // The holder must be an EHCharacterAnimatorState or the cast throws. It becomes the live
        // state, so MotionTimeStep carries over too.
        animatorState = (EHCharacterAnimatorState) ReloadedState;

        DrawLayer = animatorState.DrawLayer;

        // Restarting the saved state at normalized time 0, setting MotionTime and updating by zero
        // time restores the pose without advancing the clock.
        CharacterAnimator.Play(animatorState.AnimationClipID, 0, 0);
        CharacterAnimator.SetFloat(Anim_MotionTime, animatorState.MotionTime);
        CharacterAnimator.Update(0);
        // Parameters are restored after the zero-time update, so they first act on the next Tick's
        // Update.
        foreach (var prop in animatorState.AnimatorPropertyStateList)
        {
            switch (prop.PropertyType)
            {
                case AnimatorControllerParameterType.Bool:
                    CharacterAnimator.SetBool(prop.AnimPropertyHash, prop.BoolValue);
                    break;

                case AnimatorControllerParameterType.Trigger:
                    CharacterAnimator.SetBool(prop.AnimPropertyHash, prop.BoolValue);
                    break;

                case AnimatorControllerParameterType.Int:
                    CharacterAnimator.SetInteger(prop.AnimPropertyHash, prop.IntValue);
                    break;

                case AnimatorControllerParameterType.Float:
                    CharacterAnimator.SetFloat(prop.AnimPropertyHash, prop.FloatValue);
                    break;
            }
        }

        // The live buffer becomes the list stored in the holder, which SaveStateHolder filled with
        // a copy.
        BufferedButtonInputs = animatorState.BufferedButtonInputs;
    }

    #endregion

    #region Methods

    public void SetDrawOrder(EDrawLayer DrawLayer)
    {
        this.DrawLayer = DrawLayer;
    }

    #region AnimatorSetters & Getters

    public void SetBool(int Id, bool Value)
    {
        CharacterAnimator.SetBool(Id, Value); 
    }
    public void SetInteger(int Id, int Value)
    {
        CharacterAnimator.SetInteger(Id, Value);
    }

    public void SetFloat(int Id, float Value)
    {
        CharacterAnimator.SetFloat(Id, Value);
    }

    public void SetTrigger(int Id)
    {
        CharacterAnimator.SetTrigger(Id);
    }

    public void ResetTrigger(int Id)
    {
        CharacterAnimator.ResetTrigger(Id);
    }
    
    public bool GetBool(int Id)
    {
        return CharacterAnimator.GetBool(Id);
    }

    public int GetInteger(int Id)
    {
        return CharacterAnimator.GetInteger(Id);
    }

    public float GetFloat(int Id)
    {
        return CharacterAnimator.GetFloat(Id);
    }

    /// <summary>
    /// Returns the short name hash, whereas AnimationClipID holds the full path hash, so the two
    /// values aren't interchangeable.
    /// </summary>
    public int GetCurrentAnimationId()
    {
        var currentState = CharacterAnimator.GetCurrentAnimatorStateInfo(0);
        return currentState.shortNameHash;
    }

    public void GetCurrentAnimationStateInfo(out AnimatorStateInfo StateInfo)
    {
        StateInfo = CharacterAnimator.GetCurrentAnimatorStateInfo(0);
    }

    public void UpdateAnimatorZeroTime()
    {
        CharacterAnimator.Update(0);
    }

    public void ResetToIdle()
    {
        // Relies on the controller having a trigger parameter named Reset.
        CharacterAnimator.SetTrigger("Reset");
    }

    /// <summary>
    /// The trigger is always set, and with a positive frame count it is also buffered. An existing
    /// entry for the same hash has its countdown re-armed instead of a second entry being added.
    /// With zero or fewer frames nothing is buffered, so the trigger is never reset here.
    /// </summary>
    public void StartTriggerBuffer(int AnimationHash, int FramesToBuffer = 0)
    {
        SetTrigger(AnimationHash);
        if(FramesToBuffer <= 0) return;
        
        var buffer = BufferedButtonInputs.First;

        while (buffer != null)
        {
            if(buffer.Value.AnimationId == AnimationHash)
            {
                buffer.Value.BufferEndFrame = FramesToBuffer;
                return;
            }
            buffer = buffer.Next;
        }
        
        BufferedButtonInputs.AddLast( new EHBufferedInput() {AnimationId = AnimationHash, BufferEndFrame = FramesToBuffer});
    }

    public void PlayClip(AnimationClip Clip)
    {
        // Plays the state named like the clip.
        CharacterAnimator.Play(Clip.name);
    }

    public void PlayClipByHash(int AnimationHash)
    {
        CharacterAnimator.Play(AnimationHash);
    }

    #endregion
    #endregion
    
    #region Helper methods

    /// <summary>
    /// Each countdown is checked before it is decremented, so an entry started with 3 frames
    /// survives three Ticks (3, 2, 1) and is reset and removed on the fourth, when it reads 0.
    /// Removal steps to the next node first so the walk can continue.
    /// </summary>
    private void UpdateTriggerBuffers()
    {
        var currentElement = BufferedButtonInputs.First;
        while (currentElement != null)
        {
            if (currentElement.Value.BufferEndFrame-- <= 0)
            {
                ResetTrigger(currentElement.Value.AnimationId);
                if (currentElement.Next != null)
                {
                    currentElement = currentElement.Next;
                    BufferedButtonInputs.Remove(currentElement.Previous);
                }
                else
                {
                    BufferedButtonInputs.Remove(currentElement);
                    currentElement = null;
                    
                }
            }
            else
            {
                currentElement = currentElement.Next;
            }
        }
    }
    
    #endregion

    #region Not Shit

    /// <summary>
    /// Unmatched layers map to Unity layer 0.
    /// </summary>
    private int DrawLayerToLayer(EDrawLayer DrawLayer)
    {
        switch (DrawLayer)
        {
            case EDrawLayer.Default:
                return DefaultLayer;
            case EDrawLayer.TopCharacter:
                return Character1Layer;
            case EDrawLayer.BottomCharacter:
                return Character2Layer;
        }
        
        return 0;
    }

    #endregion
}
