namespace fenlarix.rip
{
    /// <summary>
    /// Something with a persistent id, used as its save key.
    /// </summary>
    public interface IEntityID
    {
        EntityID Id { get; }
    }
}
