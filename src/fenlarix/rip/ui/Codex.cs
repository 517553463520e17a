/*
 * Holds the codex category enum, which ends with Invalid.
 */
using UnityEngine;

namespace fenlarix.rip.ui
{
    public static class Codex
    {
        public enum Category { Character, History, Fact, Invalid };
    }
}
