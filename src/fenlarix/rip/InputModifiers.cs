using System;

namespace fenlarix.rip {
    /// <summary>
    /// Modifier keys as flags, one bit per key; All is every key.
    /// </summary>
    [Flags]
    public enum InputModifiers {
        None = 0,
        LeftControl = 1,
        RightControl = 2,
        LeftShift = 4,
        RightShift = 8,
        LeftAlt = 16,
        RightAlt = 32,
        All = LeftControl | RightControl | LeftShift | RightShift | LeftAlt | RightAlt
    }
}
