namespace fenlarix.rip
{
    /// <summary>
    /// When an ingredient button emits its particles: always, never, or only while the pointer is over it.
    /// </summary>
    public enum EmitState
    {
        On,
        Off,
        OnEnter
    }
}
