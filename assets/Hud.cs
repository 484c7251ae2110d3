// The parts every HUD prefab shares: the canvas, the UI controller on a PlayerInput with the UI actions, the HUD's
// sounds, and the scene table.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace ProjectHolo.Assets
{
    /// <summary>
    /// Shared builders for HUD prefabs. Create assembles a HUD on its canvas with sounds and a UI
    /// controller. Scene makes menu pages, and AddScene lists a page in a HUD's ScenesTable under
    /// an id that other code looks it up by.
    /// </summary>
    public static class Hud
    {
        /** The UI actions of the menus: Move, Submit, Cancel, Confirm, Rebind, ResetDefaults, Credits. */
        public static InputActionAsset GetUIActions()
        {
            // The result goes through Cache.Get under the key "UIActions" with BuildUIActions as
            // the builder. UIController and the controller select page both assign the returned
            // asset to a PlayerInput's actions.
            return Cache.Get("UIActions", BuildUIActions);
        }

        /// <summary>
        /// Builds one action map named "UI" holding seven actions. Each action's keyboard and
        /// gamepad bindings sit on the same line, so a key change is a single edit.
        /// </summary>
        static InputActionAsset BuildUIActions()
        {
            InputActionAsset actions = Editor.Asset<InputActionAsset>("UIActions");
            InputActionMap map = actions.AddActionMap("UI");
            // Move is a Value action with a Vector2 layout, so the left stick, the d-pad and both
            // composites all yield one 2D vector. The arrow keys and WASD are two separate
            // 2DVector composites, so either set moves.
            InputAction move = map.AddAction("Move", InputActionType.Value, "<Gamepad>/leftStick", expectedControlLayout: "Vector2");
            move.AddBinding("<Gamepad>/dpad");
            move.AddCompositeBinding("2DVector").With("Up", "<Keyboard>/upArrow").With("Down", "<Keyboard>/downArrow").With("Left", "<Keyboard>/leftArrow").With("Right", "<Keyboard>/rightArrow");
            move.AddCompositeBinding("2DVector").With("Up", "<Keyboard>/w").With("Down", "<Keyboard>/s").With("Left", "<Keyboard>/a").With("Right", "<Keyboard>/d");
            map.AddAction("Submit", InputActionType.Button, "<Keyboard>/enter").AddBinding("<Gamepad>/buttonSouth");
            map.AddAction("Cancel", InputActionType.Button, "<Keyboard>/backspace").AddBinding("<Gamepad>/buttonEast");
            // Escape is bound to Confirm here, and Cancel is on Backspace.
            map.AddAction("Confirm", InputActionType.Button, "<Keyboard>/escape").AddBinding("<Gamepad>/start");
            map.AddAction("Rebind", InputActionType.Button, "<Keyboard>/r").AddBinding("<Gamepad>/buttonNorth");
            map.AddAction("ResetDefaults", InputActionType.Button, "<Keyboard>/delete").AddBinding("<Gamepad>/buttonWest");
            map.AddAction("Credits", InputActionType.Button, "<Keyboard>/c").AddBinding("<Gamepad>/select");
            return actions;
        }

        /// <summary>
        /// Makes one EHAudioSoundFX asset per id, tagged with that id as audioId. Its AudioClipList
        /// is set to a new value built from the field's own type. The six ids fix the list's order,
        /// and the list is fetched through Cache.Get under "HUDSounds".
        /// </summary>
        static List<EHAudioSoundFX> GetSounds()
        {
            return Cache.Get("HUDSounds", () =>
            {
                List<EHAudioSoundFX> sounds = new List<EHAudioSoundFX>();
                foreach (string id in new[] { "Select", "Submit", "Cancel", "Scroll", "Move", "Error" })
                {
                    EHAudioSoundFX sound = Editor.Asset<EHAudioSoundFX>(id);
                    sound.Set("audioId", id);
                    sound.Set("AudioClipList", Editor.NewOfFieldType(sound, "AudioClipList"));
                    sounds.Add(sound);
                }
                return sounds;
            });
        }

        /** A UI controller on a PlayerInput; it starts disabled, as InitializePlayerInput enables it. */
        public static EHUIController UIController(string name, Transform parent)
        {
            GameObject go = Editor.Object(name, parent);
            go.AddComponent<PlayerInput>().actions = GetUIActions();
            EHUIController controller = go.AddComponent<EHUIController>();
            controller.enabled = false;
            return controller;
        }

        /** A HUD of type T on a canvas, with its UI controller and sounds. */
        public static T Create<T>(string name) where T : EHBaseHUD
        {
            // The AudioSource and the EHAudioComponent with the sound list sit on the HUD's own
            // GameObject. The UI controller is a child named "UIController" that the HUD reaches
            // through UIPlayerController.
            GameObject go = Editor.UIObject(name);
            go.AddComponent<Canvas>();
            go.AddComponent<CanvasScaler>();
            go.AddComponent<AudioSource>();
            go.AddComponent<EHAudioComponent>().Set("SoundFXList", GetSounds());
            T hud = go.AddComponent<T>();
            hud.UIPlayerController = UIController("UIController", go.transform);
            return hud;
        }

        /// <summary>
        /// Appends one row to the list in the HUD's ScenesTable. That list must already exist,
        /// because a null field makes Add throw. Ids are not checked, so adding the same id twice
        /// leaves two rows.
        /// </summary>
        public static void AddScene(EHBaseHUD hud, string id, EHBaseScene scene)
        {
            List<FSceneTableRow> table = (List<FSceneTableRow>)hud.Get("ScenesTable");
            table.Add(new FSceneTableRow { Id = id, Scene = scene });
        }

        /** A HUD scene (a menu page) of type T, hidden until the HUD pushes it. */
        public static T Scene<T>(string name, Transform parent, bool popup = false) where T : EHBaseScene
        {
            // Pages start hidden, so a HUD's first page has to be switched on by its caller, as
            // BuildMainMenuHud does with SetActive(true).
            GameObject go = Editor.UIObject(name, parent, false);
            T scene = go.AddComponent<T>();
            // A fresh SelectableUIList lets callers fetch it with Get and add their buttons
            // straight into it.
            scene.Set("SelectableUIList", new List<EHSelectableUI>());
            scene.Set("isPopupScene", popup);
            return scene;
        }
    }
}
