// Runs the game as Unity would and carries out the player's typed commands: wait, press, hold, release, pad,
// plug gamepad, screen and quit. The tests drive the game through it the same way.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace ProjectHolo.Player
{
    /// <summary>
    /// Holds only the output writer. All game state lives in the static Engine and input system, so
    /// two runners would share one game.
    /// </summary>
    public class GameRunner
    {
        readonly TextWriter Output;

        public GameRunner(TextWriter output)
        {
            Output = output;
        }

        public bool HasQuit => Engine.HasQuit;

        /** Registers the scenes and loads the first one. */
        public void Start()
        {
            // The engine and input are reset before Install, so calling Start again begins from a
            // clean state. The first scene is loaded at once rather than on a later frame.
            Engine.Reset();
            InputSystem.Reset();
            Engine.Install();
            string firstScene = ProjectHolo.Assets.GameScenes.Register();
            UnityEngine.SceneManagement.SceneManager.LoadSceneNow(firstScene);
        }

        public void Wait(int frames)
        {
            // Stops early once the game has quit. A count of zero or less runs no frame.
            for (int i = 0; i < frames && !Engine.HasQuit; i++)
            {
                Engine.RunFrame();
            }
        }

        public void Execute(string line)
        {
            // A null separator splits on any whitespace. Only the first two words are used, so
            // "plug gamepad" and "plug" act alike.
            string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                return;
            }
            string argument = words.Length > 1 ? words[1] : "";
            switch (words[0])
            {
                case "wait":
                    // A missing or non-numeric count makes int.Parse throw FormatException.
                    Wait(int.Parse(argument, CultureInfo.InvariantCulture));
                    break;
                // A press is one frame down and one frame up, so "press" always advances two
                // frames.
                case "press":
                    SetKey(argument, true);
                    Wait(1);
                    SetKey(argument, false);
                    Wait(1);
                    break;
                // Hold and release change the key without running a frame, so their effect is seen
                // on the next wait or press.
                case "hold":
                    SetKey(argument, true);
                    break;
                case "release":
                    SetKey(argument, false);
                    break;
                case "pad":
                    SetPad(argument, true);
                    Wait(1);
                    SetPad(argument, false);
                    Wait(1);
                    break;
                case "padhold":
                    SetPad(argument, true);
                    break;
                case "padrelease":
                    SetPad(argument, false);
                    break;
                case "plug":
                    InputSystem.AddDevice<Gamepad>();
                    // Each plug adds another gamepad, and the message gives the total, e.g. the
                    // second plug prints "Gamepad 2 plugged".
                    Output.WriteLine("Gamepad " + Gamepad.all.Count + " plugged");
                    break;
                case "screen":
                    Output.Write(Screen());
                    break;
                case "quit":
                    Quit();
                    break;
                default:
                    Output.WriteLine("Unknown command: " + line);
                    break;
            }
        }

        void SetKey(string key, bool down)
        {
            // SetKey reports false for a key name it does not know, and only a message is written.
            if (!Keyboard.current.SetKey(key, down))
            {
                Output.WriteLine("Unknown key: " + key);
            }
        }

        void SetPad(string button, bool down)
        {
            // Commands go to the most recently plugged gamepad, the last one in Gamepad.all.
            Gamepad pad = Gamepad.all.Count > 0 ? Gamepad.all[Gamepad.all.Count - 1] : null;
            if (pad == null)
            {
                Output.WriteLine("No gamepad: type 'plug gamepad' first");
                return;
            }
            Vector2 direction = button switch
            {
                "up" => Vector2.up,
                "down" => Vector2.down,
                "left" => Vector2.left,
                "right" => Vector2.right,
                _ => Vector2.zero,
            };
            if (direction != Vector2.zero)
            {
                // Direction names drive the stick, not buttons. Any direction's release centres
                // the stick, so padhold up followed by padrelease left also centres it.
                pad.SetStick(down ? direction : Vector2.zero);
            }
            else if (!pad.SetButton(button, down))
            {
                Output.WriteLine("Unknown gamepad button: " + button);
            }
        }

        public void Quit()
        {
            if (!Engine.HasQuit)
            {
                // One frame is run after Application.Quit so the quit takes effect. Once HasQuit
                // is set, further calls do nothing.
                Application.Quit();
                Engine.RunFrame();
            }
        }

        /** What the screen would show: each active UI text and the values of bars, sliders and icons (a fully
         * transparent icon shows nothing), in hierarchy order; then each visible sprite with its world position and the
         * state its animator plays; then the clip each playing AudioSource plays, its volume and its output group. */
        public string Screen()
        {
            // Three separate builders keep the output grouped as UI, then sprites, then audio,
            // even though the walk visits each object only once.
            StringBuilder ui = new StringBuilder();
            StringBuilder sprites = new StringBuilder();
            StringBuilder audio = new StringBuilder();
            foreach (GameObject root in Engine.RootObjects)
            {
                Describe(root.transform, ui, sprites, audio);
            }
            return "--- screen ---\n" + ui + sprites + audio + "--------------\n";
        }

        static void Describe(Transform t, StringBuilder ui, StringBuilder sprites, StringBuilder audio)
        {
            GameObject go = t.gameObject;
            // The return comes before the children loop, so an inactive object hides its whole
            // subtree.
            if (!go.activeSelf)
            {
                return;
            }
            foreach (Component c in go.GetComponents<Component>())
            {
                // Each component matches at most one case. An object can still add several lines
                // when it has several components.
                switch (c)
                {
                    case TMP_Text text when text.enabled && !string.IsNullOrWhiteSpace(text.text):
                        ui.AppendLine("text  " + go.name + ": " + text.text.Replace("\n", " | "));
                        break;
                    case Text text when text.enabled && !string.IsNullOrWhiteSpace(text.text):
                        ui.AppendLine("text  " + go.name + ": " + text.text.Replace("\n", " | "));
                        break;
                    case Slider slider when slider.enabled:
                        // A slider at 7 of 10 prints "7 / 10", with up to two decimals and
                        // invariant culture.
                        ui.AppendLine("bar   " + go.name + ": " + slider.value.ToString("0.##", CultureInfo.InvariantCulture) + " / " + slider.maxValue.ToString("0.##", CultureInfo.InvariantCulture));
                        break;
                    // This case comes before the plain icon case, so a filled image prints its
                    // fill percentage instead: fillAmount 0.5 gives "50%".
                    case Image image when image.enabled && image.type == Image.Type.Filled:
                        ui.AppendLine("bar   " + go.name + ": " + (image.fillAmount * 100f).ToString("0", CultureInfo.InvariantCulture) + "%");
                        break;
                    case Image image when image.enabled && image.sprite && image.color.a > 0f:
                        ui.AppendLine("icon  " + go.name + ": " + image.sprite.name);
                        break;
                    // An Animator whose "Selected" bool is true marks its object as the current
                    // selection.
                    case Animator selectable when selectable.enabled && selectable.GetBool("Selected"):
                        ui.AppendLine("selected " + go.name);
                        break;
                    case SpriteRenderer sprite when sprite.enabled && sprite.sprite:
                        // GetComponentInParent also checks the object itself, so a sprite reports
                        // its own animator's state or its nearest ancestor's.
                        Animator animator = go.GetComponentInParent<Animator>();
                        Vector3 p = t.position;
                        sprites.AppendLine("sprite " + go.name + " at (" + p.x.ToString("0.00", CultureInfo.InvariantCulture) + ", " + p.y.ToString("0.00", CultureInfo.InvariantCulture) + ")"
                            + (animator && animator.CurrentStateName != null ? " playing " + animator.CurrentStateName : ""));
                        break;
                    case AudioSource source when source.enabled && source.isPlaying:
                        audio.AppendLine("audio  " + go.name + ": " + source.clip.name + ", volume " + source.volume.ToString("0.##", CultureInfo.InvariantCulture)
                            + (source.outputAudioMixerGroup ? ", out " + source.outputAudioMixerGroup.audioMixer.name + "/" + source.outputAudioMixerGroup.name : ""));
                        break;
                }
            }
            // The children are taken as an array snapshot in index order, which keeps hierarchy
            // order in the output.
            foreach (Transform child in t.Children())
            {
                Describe(child, ui, sprites, audio);
            }
        }
    }

    static class TransformChildren
    {
        public static Transform[] Children(this Transform t)
        {
            // GetChild is used as a method group over indices 0 to childCount - 1, so an object
            // with no children yields an empty array.
            return Enumerable.Range(0, t.childCount).Select(t.GetChild).ToArray();
        }
    }
}
