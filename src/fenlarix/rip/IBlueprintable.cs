using UnityEngine;

namespace fenlarix.rip
{
    /// <summary>
    /// Data that instantiates its live instance.
    /// </summary>
    public interface IBlueprintable<TSelf, TInstance>
    {
        TInstance Instance { get; }
        GameObject Root { get; }
        GameObject Instantiate(Transform parent);
    }
}
