namespace fenlarix.rip
{
    /// <summary>
    /// A part of a level transition; LevelTransitionController wakes each one on its GameObject.
    /// </summary>
    public interface ILevelTransitionComponent
    {
        void OnAwake();
    }
}
