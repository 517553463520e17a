namespace fenlarix.rip
{
    /// <summary>
    /// A component working from a collection asset.
    /// </summary>
    public interface ICollectionHandler<TCollectionSO, TItem>
    {
        TCollectionSO Collection { get; set; }
    }
}
