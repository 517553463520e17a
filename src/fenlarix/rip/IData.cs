namespace fenlarix.rip
{
    /// <summary>
    /// Marks a type as the data of T.
    /// </summary>
    public interface IData<T>
    {
    }
}
