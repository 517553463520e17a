/*
 * Reads which modifier keys are held, limited to a caller-given mask of InputModifiers flags, and
 * can report whether none of them is held.
 */
using UnityEngine;

namespace fenlarix.rip {
    public static class InputUtils {
        /// <summary>
        /// Passes the All mask, so the result is true only when none of the keys that All covers is
        /// held.
        /// </summary>
        public static bool NoModifiers() => InputModifiers.None == GetKeys(InputModifiers.All);

        /// <summary>
        /// Example: with the mask LeftShift|LeftControl while both Shift keys are held, the result
        /// is LeftShift only, because RightShift isn't in the mask.
        /// </summary>
        public static InputModifiers GetKeys(InputModifiers modifiers) {
            InputModifiers keys = InputModifiers.None;
            CheckModifier(ref keys, modifiers, InputModifiers.LeftControl, KeyCode.LeftControl);
            CheckModifier(ref keys, modifiers, InputModifiers.RightControl, KeyCode.RightControl);
            CheckModifier(ref keys, modifiers, InputModifiers.LeftShift, KeyCode.LeftShift);
            CheckModifier(ref keys, modifiers, InputModifiers.RightShift, KeyCode.RightShift);
            CheckModifier(ref keys, modifiers, InputModifiers.LeftAlt, KeyCode.LeftAlt);
            CheckModifier(ref keys, modifiers, InputModifiers.RightAlt, KeyCode.RightAlt);
            return keys;
        }

        private static void CheckModifier(ref InputModifiers modifiersSet, InputModifiers modifiers, InputModifiers test, KeyCode key) {
            if ((modifiers & test) == test && Input.GetKey(key)) {
                modifiersSet |= test;
            }
        }
    }
}
