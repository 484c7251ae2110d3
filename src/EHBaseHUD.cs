/*
 * Routes player UI input to a stack of menu scenes and plays UI sounds. Awake gathers tickable
 * child components, hands this HUD to every scene in ScenesTable and subscribes to the UI
 * controller's button and direction events. Submit, Cancel and Confirm presses first fire the
 * public HUD delegates, and each handled button then reaches whichever scene is on top of
 * SceneStack. Directional input is dropped when zero and has its Y flipped before going the same
 * way. PushScene and PopScene keep the stack in step with the scenes' show and hide calls, and
 * InitializeGameHUD binds devices before pushing InitialScene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using OT = VeldeTra.ProjectHolo;

public class EHBaseHUD : MonoBehaviour
{
    /// <summary>
    /// PlayAudio maps each value to one of the string sound ids below, so a new value also needs a
    /// case there or it plays nothing.
    /// </summary>
    public enum EAudioType
    {
        Select,
        Submit,
        Cancel,
        Scroll,
        Move,
        Error
    }

    private const float JoystickThreshold = 0.5f;
    private const float WaitTimeBeforeAutoScroll = 0.35f;
    private const float WaitTimeAutoScroll= 0.1f;
    
    protected const string AudioSelect = "Select";
    protected const string AudioSubmit = "Submit";
    protected const string AudioCancel = "Cancel";
    protected const string AudioScrollTick = "Scroll";
    protected const string AudioCursorMove = "Move";
    protected const string AudioError = "Error";

    // In-Game Events
    public UnityAction OnSubmitButtonDel = null;
    public UnityAction OnCanceledButtonDel = null;
    public UnityAction OnConfirmButtonDel = null;
    /// <summary>
    /// Receives the direction after the Y flip, only for non-zero input, and before the active
    /// scene gets the same value.
    /// </summary>
    public UnityAction<OT.FVector2Int, int> OnDirectionalInputDel = null;  
    
    /// <summary>
    /// List of scene stacks to be used for tracking what scene is active and loading previous scenes
    /// </summary>
    private List<ITickable> TickableUIComponents = new ();
    /// <summary>
    /// The top entry is the scene that receives input, and popup scenes sit above a scene that is
    /// still visible. The same scene can be pushed twice, and PopScene removes every copy.
    /// </summary>
    private Stack<EHBaseScene> SceneStack = new ();
        
    /// <summary>
    /// FindSceneByName returns the first row whose Id matches, so a later row with the same Id is
    /// never reached.
    /// </summary>
    [SerializeField] private List<FSceneTableRow> ScenesTable = new ();

    /// <summary>
    /// Null when nothing has been pushed, which is why every input forward uses the
    /// null-conditional call.
    /// </summary>
    public EHBaseScene ActiveScene
    {
        get
        {
            if(SceneStack.TryPeek(out EHBaseScene CurrentScene))
            {
                return CurrentScene;
            }
            
            return null;
        }
    }

    /// <summary>
    /// The UI Controller that will be used by the player to navigate the UI
    /// </summary>
    public EHUIController UIPlayerController = null;
    
    /// <summary>
    /// Input Action Objects used to subscribe our callbacks to.
    /// </summary>
    private InputAction MoveAction = null;
    private InputAction SubmitAction = null;
    private InputAction CancelAction = null;

    private OT.FVector2Int CurrentDirectionalInput = OT.FVector2Int.Zero;
    
    public EHBaseScene InitialScene = null;
    protected EHAudioComponent AudioComponent = null;


    protected virtual void Awake()
    {
        // Passing true also collects components on inactive children. Menus that start hidden are
        // ticked once they become active, and the HUD itself is skipped even if it implements
        // ITickable.
        foreach (MonoBehaviour UIComponent in GetComponentsInChildren<MonoBehaviour>(true))
        {
            if (UIComponent is ITickable && UIComponent != this)
            {
                TickableUIComponents.Add((ITickable)UIComponent);
            }
        }
        
        // Set Associated HUD
        foreach (var SceneRow in ScenesTable)
        {
            SceneRow.Scene.SetAssociatedHUD(this);
        }

        UIPlayerController.OnButtonPressedEvent += OnUIButtonPressed;
        UIPlayerController.OnDirectionalEvent += OnDirectionalInput;

        // Looked up on the HUD's own GameObject. When it is absent, PlayAudio logs a warning
        // instead of playing.
        AudioComponent = GetComponent<EHAudioComponent>();

        // Hacky Fix for messing up splitscreen UI
        float DefaultAspect = 16.0f / 9.0f;
        float ScreenAspect = (float)Screen.width / Screen.height;

        // 16:9 is about 1.78, and a 2560x1080 screen gives about 2.37. On such a screen the scaler
        // matches height, while at 16:9 or narrower the serialized setting stays.
        if (ScreenAspect > DefaultAspect)
        {
            GetComponent<CanvasScaler>().matchWidthOrHeight = 1.0f;
        }
    }

    protected virtual void OnDestroy()
    {
        UninitializeAllPlayerDevices();
    }
    
    /// <summary>
    /// Callback bind to player input scene activation... This will be binding the UI callbacks 
    /// We do this due to local player count changing 
    /// </summary>
    private void OnUIButtonPressed(EHUIController.EUIButtonInput ButtonInput, int Index)
    {
        switch (ButtonInput)
        {
            case EHUIController.EUIButtonInput.Submit:
                OnSubmitButtonDel?.Invoke();
                ActiveScene?.OnSubmitButtonPressed(true, Index);
                break;

            case EHUIController.EUIButtonInput.Cancel:
                OnCanceledButtonDel?.Invoke();
                ActiveScene?.OnBackButtonPressed(true, Index);
                break;

            case EHUIController.EUIButtonInput.Confirm:
                OnConfirmButtonDel?.Invoke();
                ActiveScene?.OnConfirmButtonPressed(true, Index);
                break;

            case EHUIController.EUIButtonInput.Rebind:
                ActiveScene?.OnRebindButtonPressed(true, Index);
                break;
            
            case EHUIController.EUIButtonInput.Credits:
                ActiveScene?.OnCreditsButtonPressed(true, Index);
                break;
        }
    }
    
    private void OnDirectionalInput(OT.FVector2Int InputDirection, int Index)
    {
        // Releases back to neutral never reach the delegate or the scene. After the flip, a Y of 1
        // arrives as -1, and since EHBaseScene adds Y to its selection index, that moves the
        // cursor to the previous list entry.
        if (InputDirection != OT.FVector2Int.Zero)
        {
            // flip input direction
            InputDirection.Y = -InputDirection.Y;
            OnDirectionalInputDel?.Invoke(InputDirection, Index); // we need this one onto the HUD for Skins Menu
            ActiveScene?.OnDirectionalInput(InputDirection, Index); // Input on Direction is always going to be singular
        }
    }
    
    /// <summary>
    /// Allows us to view when a button has been released. Applicable for hold buttons
    /// </summary>
    private void OnUIButtonReleased(EHUIController.EUIButtonInput ButtonInput, int Index)
    {
        switch (ButtonInput)
        {
            case EHUIController.EUIButtonInput.Submit:
                break;

            case EHUIController.EUIButtonInput.Cancel:
                break;
        }
    }


    
    /// <summary>
    /// Components under hidden objects are skipped but stay in the list, so they resume once their
    /// GameObject is active again.
    /// </summary>
    public virtual void TickHUD()
    {
        foreach(ITickable UIComponent in TickableUIComponents)
        {
            if (UIComponent.BaseBehaviour.gameObject.activeInHierarchy)
            {
                UIComponent.Tick();
            }
        }
    }
    /// <summary>
    /// Devices are bound even without an InitialScene. The stack then stays empty, ActiveScene is
    /// null, and input only reaches the HUD delegates.
    /// </summary>
    public virtual void InitializeGameHUD(EHMatchConfig GameConfig)
    {
        InitializePlayerDevices(EHGameInstance.GetAllValidDevices());
        if (!InitialScene)
        {
            
            return;
        }
        
        PushScene(InitialScene);
    }

    /// <summary>
    /// The scene below is hidden unless the new one is a popup. OnShowScene runs before the push,
    /// so while it runs ActiveScene still returns the previous top.
    /// </summary>
    public void PushScene(EHBaseScene Scene)
    {
        EHBaseScene CurrentScene = SceneStack.Count > 0 ? SceneStack.Peek() : null;
        
        if (CurrentScene != null && !Scene.IsPopupScene)
        {
            CurrentScene.OnHideScene();
        }

        Scene.OnShowScene();
        
        SceneStack.Push(Scene);
    }

    /// <summary>
    /// A scene that is not in the stack is ignored. The scene is hidden whether or not it is on
    /// top.
    /// </summary>
    public void PopScene(EHBaseScene Scene)
    {
        if (SceneStack.Contains(Scene))
        {
            Scene.gameObject.SetActive(false);
            Scene.OnHideScene();
            
            bool WasOnTop = SceneStack.Peek() == Scene;
            // Enumerating a Stack yields the top first, and the constructor pushes in order, so
            // Reverse keeps the order. From top C, B, A, removing B enumerates C, A, reverses to
            // A, C and rebuilds with C on top.
            SceneStack = new Stack<EHBaseScene>(SceneStack.Where(StackedScene => StackedScene != Scene).Reverse());
            
            // Runs only when the removed scene was the top. A scene left visible under a popup
            // still gets OnShowScene again, which reselects its cursor.
            if(WasOnTop && SceneStack.TryPeek(out EHBaseScene CurrentScene))
            {
                CurrentScene.OnShowScene();
            }
        }
    }
    
    /// <summary>
    /// Unknown names log a warning and leave the stack untouched, and PopScene by name does the
    /// same.
    /// </summary>
    public void PushScene(string SceneName)
    {
        EHBaseScene Scene = FindSceneByName(SceneName);
        if (Scene == null)
        {
            Debug.LogWarning("Scene Name " + SceneName + " Could Not Be Found");
            return;
        }

        PushScene(Scene);
    }

    public void PopScene(string SceneName)
    {
        EHBaseScene Scene = FindSceneByName(SceneName);
        if (Scene == null)
        {
            Debug.LogWarning("Scene Name " + SceneName + " Could Not Be Found");
            return;
        }

        PopScene(Scene);
    }

    public EHBaseScene FindSceneByName(string SceneName)
    {
        foreach(var SceneRow in ScenesTable)
        {
            if (SceneRow.Id == SceneName)
            {
                return SceneRow.Scene;
            }
        }
        
        return null;
    }

    public bool IsSceneInStack(EHBaseScene Scene)
    {
        return SceneStack.Contains(Scene);
    }

    /// <summary>
    /// An unknown name gives null, and null is never on the stack because pushing it throws before
    /// SceneStack.Push, so the answer is false.
    /// </summary>
    public bool IsSceneInStack(string SceneName)
    {
        EHBaseScene Scene = FindSceneByName(SceneName);
        return IsSceneInStack(Scene);
    }
    
    /// <summary>
    /// Both device methods do nothing when no UI controller is assigned, which OnDestroy relies on.
    /// </summary>
    public virtual void InitializePlayerDevices(InputDevice[] PlayerDevices)
    {
        if (UIPlayerController == null)
        {
            return;
        }
        
        UIPlayerController.InitializePlayerInput(PlayerDevices);
    }

    public virtual void UninitializeAllPlayerDevices()
    {
        if(UIPlayerController == null)
        {
            return;
        }
        
        UIPlayerController.UninitializePlayerInput();
    }

    /// <summary>
    /// Snaps each axis to -1, 0 or 1 once its magnitude passes 0.5, and inverts Y. For example,
    /// (0.7, -0.3) gives (1, 0) and (0.2, 0.8) gives (0, -1).
    /// </summary>
    private Vector2Int GetAdjustedPlayerInput(Vector2 RawInput)
    {
        int XInput = Mathf.Abs(RawInput.x) > JoystickThreshold ? 1 : 0;
        int YInput = Mathf.Abs(RawInput.y) > JoystickThreshold ? 1 : 0;
        
        return new Vector2Int(XInput*(int)Mathf.Sign(RawInput.x), -YInput*(int)Mathf.Sign(RawInput.y));
    }

    public virtual void PlayAudio(EAudioType Type)
    {
        if (AudioComponent == null)
        {
            Debug.LogWarning("No Audio Component has been set up for this HUD: " + name);
            return;
        }

        switch (Type)
        {
            case EAudioType.Submit:
                AudioComponent.PlaySoundFX(AudioSubmit);
                break;
                
            case EAudioType.Select:
                AudioComponent.PlaySoundFX(AudioSelect);
                break;

            case EAudioType.Cancel:
                AudioComponent.PlaySoundFX(AudioCancel);
                break;
            
            case EAudioType.Scroll:
                AudioComponent.PlaySoundFX(AudioScrollTick);
                break;
            
            case EAudioType.Move:
                AudioComponent.PlaySoundFX(AudioCursorMove);
                break;
                
            case EAudioType.Error:
                AudioComponent.PlaySoundFX(AudioError);
                break;
        }
    }
    
    public void PlayAudio(string AudioId)
    {
        if (AudioComponent == null)
        {
            Debug.LogWarning("No Audio Component Has been set up for this HUD: " + name);
            return;
        }
        
        AudioComponent.PlaySoundFX(AudioId);
    }
}
