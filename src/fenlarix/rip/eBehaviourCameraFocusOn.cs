namespace fenlarix.rip
{
    /// <summary>
    /// What a timeline's camera keeps in focus: nothing, the current speaker, an object or an actor.
    /// </summary>
    public enum eBehaviourCameraFocusOn
    {
        None,
        Speaker,
        Object,
        Actor
    }
}
