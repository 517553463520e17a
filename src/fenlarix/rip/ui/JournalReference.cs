/*
 * Exposes a Journal assigned in the Inspector and throws in Awake when none is set, so a missing
 * assignment stops setup at once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


namespace fenlarix.rip.ui
{
  public sealed class JournalReference : MonoBehaviour
  {
    [SerializeField]
    private Journal _journal;

    public Journal Journal {
      get {
        return _journal;
      }
    }

    private void Awake() {
      if(_journal == null)
      {
        throw new Exception("Null Journal reference - check setup!");
      }
    }
  }
}
