/*
 * Three codex categories, numbered 0 to 2 in declaration order.
 */
using UnityEngine;

namespace fenlarix.rip.ui
{
    public enum ECodexCategory
    {
        Characters,
        History,
        Facts
    }
}
