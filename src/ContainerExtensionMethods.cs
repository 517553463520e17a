/*
 * Extension helpers for lists and enums: adding items while skipping nulls and items the list
 * already holds, walking a list backwards by index, and splitting an enum value into the declared
 * members whose bits make it up. Both public flag methods feed the same private decomposition and
 * differ only in their candidates: every declared member, or only the single-bit ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public static class ContainerExtensionMethods {
    public static void AddUnique<T>(this IList<T> self, IEnumerable<T> items) {
        if (items == null) {
            return;
        }
        foreach (var item in items) {
            if (item == null) {
                continue;
            }
            // Contains is a linear scan, so adding n items to a list of m items costs about n·m
            // comparisons. Repeats inside items are also dropped, because each added item is seen
            // by later checks.
            if (!self.Contains(item)) {
                self.Add(item);
            }
        }
    }

    public static void AddUnique<T>(this IList<T> self, T item) {
        if (item == null) {
            return;
        }
        if (!self.Contains(item)) {
            self.Add(item);
        }
    }

    /// <summary>
    /// Count is read once when enumeration starts, and items are yielded lazily by index, so no
    /// reversed copy is made.
    /// </summary>
    public static IEnumerable<T> ReverseFast<T>(this IList<T> items) {
        for (int i = items.Count - 1; i >= 0; --i) {
            yield return items[i];
        }
    }

    public static IEnumerable<Enum> GetFlags(this Enum value) => GetFlags(value, Enum.GetValues(value.GetType()).Cast<Enum>().ToArray());

    public static IEnumerable<Enum> GetIndividualFlags(this Enum value) => GetFlags(value, GetFlagValues(value.GetType()).ToArray());

    /// <summary>
    /// Scans the candidates from the last down, taking each one whose bits are all still set and
    /// clearing those bits. Example: with None=0, A=1, B=2, AB=3, the value 3 takes AB first and
    /// leaves 0, so the result is just AB.
    /// </summary>
    private static IEnumerable<Enum> GetFlags(Enum value, Enum[] values) {
        ulong bits = Convert.ToUInt64(value);
        var results = new List<Enum>();
        for (var i = values.Length - 1; i >= 0; i--) {
            var mask = Convert.ToUInt64(values[i]);
            if (i == 0 && mask == 0L)
                break;
            if ((bits & mask) == mask) {
                results.Add(values[i]);
                bits -= mask;
            }
        }
        // Leftover bits mean the candidates can't build the value, so nothing is returned.
        if (bits != 0L)
            return Enumerable.Empty<Enum>();
        if (Convert.ToUInt64(value) != 0L)
            return results.Reverse<Enum>();
        // Reached only for a zero value: the result is the first candidate if that candidate is
        // zero, otherwise empty.
        if (bits == Convert.ToUInt64(value) && values.Length > 0 && Convert.ToUInt64(values[0]) == 0L)
            return values.Take(1);
        return Enumerable.Empty<Enum>();
    }

    /// <summary>
    /// flag climbs through powers of two, and a member is yielded only when it equals one, so a
    /// composite such as 3 is skipped. Because flag only grows, this relies on GetValues returning
    /// members in ascending order.
    /// </summary>
    private static IEnumerable<Enum> GetFlagValues(Type enumType) {
        ulong flag = 0x1;
        foreach (var value in Enum.GetValues(enumType).Cast<Enum>()) {
            ulong bits = Convert.ToUInt64(value);
            if (bits == 0L)
                continue;
            while (flag < bits)
                flag <<= 1;
            if (flag == bits)
                yield return value;
        }
    }
}
