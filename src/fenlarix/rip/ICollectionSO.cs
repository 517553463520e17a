using System.Collections.Generic;

namespace fenlarix.rip
{
    /// <summary>
    /// An asset holding a list of items.
    /// </summary>
    public interface ICollectionSO<TSelf, TItem>
    {
        List<TItem> Items { get; set; }
    }
}
