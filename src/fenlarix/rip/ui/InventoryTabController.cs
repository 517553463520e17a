/*
 * Shows or hides one tab's root object and raises an event after each change, so listeners run
 * after the root's active state is set. Awake throws if the root reference is unset, so a missing
 * reference fails when the object loads rather than on first use.
 */
using System;
using UnityEngine;

namespace fenlarix.rip.ui
{
  public sealed class InventoryTabController : MonoBehaviour
  {
    [SerializeField] private GameObject _tabRootGO;
    public delegate void OnTabShow();
    public delegate void OnTabHide();

    public event OnTabShow OnTabShowCallback;
    public event OnTabHide OnTabHideCallback;

    private void Awake()
    {
      if (this._tabRootGO == null)
      {
        throw new SystemException("Need to set root content GO reference!");
      }
    }
    
    public void Show()
    {
      this.Show(true);
      this.OnTabShowCallback?.Invoke();
    }

    public void Hide()
    {
      this.Show(false);
      this.OnTabHideCallback?.Invoke();
    }

    private void Show(bool bShow)
    {
      this._tabRootGO.SetActive(bShow);
    }
  }
}
