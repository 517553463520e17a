/*
 * Declares the delegate for journal load events, which passes the Journal concerned.
 */
using UnityEngine;

namespace fenlarix.rip.ui
{
    public delegate void JournalLoadEvent(Journal journal);
}
