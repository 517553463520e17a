/*
 * Keeps one shared pool of List<T> for each element type, which Get and Release hand out and take
 * back.
 */
using UnityEngine.Events;
using System.Collections.Generic;

namespace Picker
{
    public static class ListPool<T> 
    {
        /// <summary>
        /// The pool is given a callback that clears each list it receives.
        /// </summary>
        readonly static ObjectPool<List<T>> s_ListPool = new ObjectPool<List<T>>( null, l => l.Clear() );

        public static List<T> Get()
        {
            return s_ListPool.Get();
        }

        public static void Release( List<T> toRelease )
        {
            s_ListPool.Release(toRelease);
        }
    }
}
