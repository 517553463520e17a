/*
 * Holds at most one Journal and shows it at a fixed attach point in front of a serialized camera.
 * Initialise caches the root objects of both attach points and is retried from Awake, Start or the
 * first Show until both points exist. AddJournal swaps the held journal, reparents it under the
 * attach point, hands it the camera and hides it. Show and Hide then toggle the root and forward
 * the call to the journal. Hide also clears the HUD journal footer.
 */
using UnityEngine;

namespace fenlarix.rip.ui
{
  public sealed class JournalViewController : MonoBehaviour,
      IExamineObjectViewer, IJournalViewController
  {
    [SerializeField]
    private Transform _journalAttachPoint;
    [SerializeField]
    private Transform _interactionsAttachPoint;
    [SerializeField]
    private Camera _camera;

    private GameObject _rootGO;
    private GameObject _interactionsRootGO;
    /// <summary>
    /// Set only once both attach points are present, so failed attempts can be retried.
    /// </summary>
    private bool _isInitialised = false;

    private Journal _journal = null;

    Transform IJournalViewController.JournalAttachPoint {
      get {
        return _journalAttachPoint;
      }
    }

    Transform IJournalViewController.InteractionsAttachPoint {
      get {
        return _interactionsAttachPoint;
      }
    }

    private IExamineObjectViewer _examineObjectViewerWrapper {
      get {
        return this;
      }
    }

    public IJournalViewController JournalViewControllerWrapper {
      get {
        return this;
      }
    }

    public Journal Journal {
      get { return _journal; }
    }

    void IExamineObjectViewer.Hide() {
      Show(false);
    }

    /// <summary>
    /// Returns at once after a successful run. A missing attach point logs an error and leaves the
    /// flag false, so a later call tries again.
    /// </summary>
    void IExamineObjectViewer.Initialise() {
      if(_isInitialised)
      {
        return;
      }

      if(null == _journalAttachPoint)
      {
        Debug.LogError("Journal attach point is null - check setup!");
        return;
      }

      if(null == _interactionsAttachPoint)
      {
        Debug.LogError("Journal interactions attach point is null - check setup!");
        return;
      }

      _rootGO = _journalAttachPoint.gameObject;
      _interactionsRootGO = _interactionsAttachPoint.gameObject;
      _isInitialised = true;
    }

    void IExamineObjectViewer.Show () {
      Show(true);
    }

    /// <summary>
    /// Initialises lazily when needed and does nothing if setup still fails. Only the journal root
    /// is toggled; the interactions root is cached but not changed here.
    /// </summary>
    private void Show(bool bShow)
    {
      if(null == _rootGO)
      {
        _examineObjectViewerWrapper.Initialise();
        if(null == _rootGO)
        {
          return;
        }
      }

      _rootGO.SetActive(bShow);
    }

    private void Awake() {
      if(!_isInitialised)
      {
        _examineObjectViewerWrapper.Initialise();
      }
    }

    private void Start () {
      if(!_isInitialised)
      {
        _examineObjectViewerWrapper.Initialise();
      }
    }

    /// <summary>
    /// Does nothing when no journal is held. Otherwise it activates the attach root before telling
    /// the journal to show.
    /// </summary>
    public void Show()
    {
      if(_journal == null)
      {
        return;
      }

      _examineObjectViewerWrapper.Show();
      _journal.Show();
    }

    /// <summary>
    /// The root and the HUD footer are hidden even when no journal is held. bIsStartup chooses
    /// HideOnStartup over Hide.
    /// </summary>
    public void Hide(bool bIsStartup)
    {
      _examineObjectViewerWrapper.Hide();

      if(Singleton<HUD>.Instance.InGameJournalDialogue != null)
      {
        Singleton<HUD>.Instance.InGameJournalDialogue.HideFooterImmediate();
      }

      if(_journal == null)
      {
        return;
      }

      if(bIsStartup)
      {
        _journal.HideOnStartup();
      }
      else
      {
        _journal.Hide();
      }
    }

    /// <summary>
    /// Adding the journal already held does nothing. A different one replaces it, and null just
    /// clears it. The new journal is parented under the attach point with a zero position, identity
    /// rotation and unit scale, given this camera, and hidden as at startup.
    /// </summary>
    void IJournalViewController.AddJournal(Journal journal)
    {
      if(journal == _journal)
      {
        return;
      }

      if(_journal != null)
      {
        JournalViewControllerWrapper.RemoveJournal();
      }

      _journal = journal;
      if(_journal == null)
      {
        return;
      }

      _journal.Transform.SetParent(_journalAttachPoint);
      _journal.Transform.localPosition = Vector3.zero;
      _journal.Transform.localRotation = Quaternion.identity;
      _journal.Transform.localScale = Vector3.one;
      _journal.SetCamera(_camera);
      _journal.HideOnStartup();
    }

    void IJournalViewController.RemoveJournal()
    {
      // Only drops the reference; the journal's transform stays under whatever it was parented to.
      _journal = null;
    }
  }
}
