namespace fenlarix.rip
{
    /// <summary>
    /// Something set up from its data.
    /// </summary>
    public interface IInitialisable<T, TData>
    {
        T Init(TData data);
    }
}
