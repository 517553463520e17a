namespace fenlarix.rip
{
    /// <summary>
    /// Kinds of thing a face looks at, used as flags; Undefined means none set.
    /// </summary>
    [System.Flags]
    public enum LookAtTargetType
    {
        Undefined = 0,
        Human = 1 << 0
    }
}
