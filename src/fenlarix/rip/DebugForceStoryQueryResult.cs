namespace fenlarix.rip
{
    /// <summary>
    /// Debug override for a story query's outcome; None leaves the query to the story.
    /// </summary>
    public enum DebugForceStoryQueryResult
    {
        None,
        ForceSucceeded,
        ForceFailed
    }
}
