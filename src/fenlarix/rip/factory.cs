/*
 * A static registry mapping ids of type E to functions that build a T from an argument of type A.
 * Each closed generic type has its own catalogue, and the private constructor leaves only the
 * static members usable.
 */
using System.Collections.Generic;
using System;

namespace fenlarix.rip {
    public class Factory<T, A, E> {
        private static readonly Dictionary<E, Func<A, T>> catalogue = new Dictionary<E, Func<A, T>>();

        private Factory() {

        }

        public static T Create(E id, A arg) {
            if (catalogue.TryGetValue(id, out Func<A, T> ctor)) {
                return ctor(arg);
            }
            throw new ArgumentException("No type registered for this id");
        }

        /// <summary>
        /// Dictionary.Add throws if the id is already registered.
        /// </summary>
        public static void Register(E id, Func<A, T> ctor) => catalogue.Add(id, ctor);
    }
}
