namespace fenlarix.rip
{
    /// <summary>
    /// The kinds of scene a SceneTemplateSO builds; each has its own builder in SceneTemplateUtilities.
    /// </summary>
    public enum SceneTemplateType
    {
        Base,
        AdditiveGameplay,
        Timeline
    }
}
