namespace fenlarix.rip
{
    /// <summary>
    /// A live instance made from its data blueprint.
    /// </summary>
    public interface IInstance<TSelf, TData>
    {
        TData Data { get; set; }
    }
}
