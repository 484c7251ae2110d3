// The input glyph table (EHInputBindingTable): a row for each binding path that the in-match actions use by default or
// can be rebound to, with its glyph: a sprite for each gamepad control, a key cap for each key (its name is written on it).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

namespace ProjectHolo.Assets
{
    public static class InputBindings
    {
        /** The gamepad's controls: the sticks and the d-pad of Move, and every button, trigger and stick press. */
        static readonly string[] GamepadControls =
        {
            "leftStick", "rightStick", "dpad",
            "buttonSouth", "buttonEast", "buttonWest", "buttonNorth",
            "leftShoulder", "rightShoulder", "leftTrigger", "rightTrigger",
            "start", "select", "leftStickPress", "rightStickPress",
        };

        /** The blank key cap that a key's glyph shows with the key's name on it. */
        public static Sprite GetKeyCap()
        {
            return Cache.Get("KeyCap", () => Editor.Sprite("KeyCap"));
        }

        public static EHInputBindingTable Table()
        {
            EHInputBindingTable table = Editor.Asset<EHInputBindingTable>("InputBindingTable");
            List<EHInputBindingRow> rows = new List<EHInputBindingRow>();
            foreach (string control in GamepadControls)
            {
                rows.Add(new EHInputBindingRow
                {
                    Id = "Gamepad_" + control,
                    InputPath = "<Gamepad>/" + control,
                    DefaultImage = Editor.Sprite("Gamepad_" + control),
                    PlayStationImage = Editor.Sprite("PlayStation_" + control),
                });
            }
            foreach (Key key in Enum.GetValues(typeof(Key)))
            {
                if (key == Key.None)
                {
                    continue;
                }
                string control = KeyControlName(key);
                rows.Add(new EHInputBindingRow
                {
                    Id = "Keyboard_" + control,
                    InputPath = "<Keyboard>/" + control,
                    DefaultImage = GetKeyCap(),
                });
            }
            table.Set("Rows", rows.ToArray());
            return table;
        }

        /** A key's control name in a binding path: "space", "upArrow", "1" for Digit1. */
        static string KeyControlName(Key key)
        {
            string name = key.ToString();
            if (name.StartsWith("Digit", StringComparison.Ordinal) && name.Length == 6)
            {
                return name.Substring(5);
            }
            return char.ToLowerInvariant(name[0]) + name.Substring(1);
        }
    }
}
