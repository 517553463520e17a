using fenlarix.rip.ui;
using UnityEngine;
using System.Collections.Generic;

namespace fenlarix.rip.ui
{
	/// <summary>
	/// Main journal class. Manages page turning and handles auto generation of hover icon and highlight images.
	/// </summary>
	public sealed class Journal : MonoBehaviour, IExaminableObject
	{
		#region Serialized Fields

		[SerializeField] private JournalSO _journalData = null;
		[SerializeField] private Vector3[] pageBounds = null;

		[SerializeField] private Sprite hoverIconSprite = null;

		#endregion // Serialized Fields

		/// <summary>
		/// Reports whether the journal is currently open / closed.
		/// </summary>
		public bool IsOpen;


		/// <summary>
		/// Various public and private members used to access and work with Journal page assets...
		/// </summary>
		public int NumPages { get { return _journalData == null ? 0 : _journalData.JournalPages == null ? 0 : _journalData.JournalPages.Length; } }

		public Transform Transform { get { if (null == _transform) { _transform = this.gameObject.transform; } return _transform; } }
		public JournalPageSO LeftPageData { get { return _journalData.JournalPages[leftPageDataIndex]; } }
		public JournalPageSO RightPageData { get { return _journalData.JournalPages[rightPageDataIndex]; } }

		private Transform _transform;

		/// <summary>
		/// The sub object hiearchy that drives the pagetuning - we turn this off when there's no page to turn.
		/// </summary>
		public GameObject TurnPage;


		/// <summary>
		/// Public delegates that gets called when the page turn animation finishes.
		/// </summary>
		public delegate void PageTurnComplete();
		public delegate void JournalInteractionEvent(string interactionDescription);

		/// <summary>
		/// A public event that is for when a page turn is complete.
		/// </summary>
		public event PageTurnComplete OnPageTurnComplete;

		/// <summary>
		/// A public event that is for when a page interaction is hit.
		/// </summary>
		public event JournalInteractionEvent OnJournalInteractionSelected;

		// Interface wrapper property
		private IExaminableObject ExaminableObjectWrapper { get { return this; } }

		#region IExaminableObject Implementation

		public bool CloseButtonEnabled { get { return _journalData.CloseButtonEnabled; } }

		#endregion // IExaminableObject Implementation

		//---------

		#region Page Collision Event Handlers

		/// <summary>
		/// Called when mouse activity has been detected on the right page.
		/// Triggers a UI dialogue event if relevant.
		/// </summary>
		/// <param name="pageSection">The journal page collision section.</param>
		private void OnRightPageCollision(PageSection pageSection)
		{
			OnPageCollision(RightPageData, pageSection);
		}

		/// <summary>
		/// Called when mouse activity has been detected on the left page.
		/// Triggers a UI dialogue event if relevant.
		/// </summary>
		/// <param name="pageSection">The journal page collision section.</param>
		private void OnLeftPageCollision(PageSection pageSection)
		{
			OnPageCollision(LeftPageData, pageSection);
		}

		/// <summary>
		/// Responds to a collision event respective to the journalPageSO supplied...
		/// Triggers a UI dialogue event if relevant.
		/// </summary>
		/// <param name="journalPageSO">The ScriptableObject to use.</param>
		/// <param name="pageSection">The journal page collision section.</param>
		private void OnPageCollision(JournalPageSO journalPageSO, PageSection pageSection)
		{
			// Selections are ignored while a page is animating, because the page data indices
			// already point at the incoming spread.
			if (0 != turnDirection)
			{
				return;
			}

			JournalPageInteractionSO jpiSO = GetPageInteractionForPageSection(journalPageSO, pageSection);
			if (null == jpiSO)
			{
				return;
			}

			// Attempt to select the interaction through its UI handler first
			bool triggerHUDJournalSelection = true;
			InteractionSO interactionSO = jpiSO.Interaction;
			if (null != interactionSO)
			{
				IInteraction interaction = jpiSO.Interaction.Interaction.Get();
				if (null != interaction && interaction.Wrapper.isActiveAndEnabled && interaction.Wrapper.Active)
				{
					if (interaction.OnUISelect())
					{
						triggerHUDJournalSelection = false;
					}
				}
			}

			// Only report the interaction description once the interaction has accepted the selection
			if (triggerHUDJournalSelection)
			{
				return;
			}

			string localisedString;
			// An empty entry text gives an empty description rather than a lookup of the prefix
			// alone.
			if (string.IsNullOrEmpty(jpiSO.Text))
			{
				localisedString = string.Empty;
			}
			else
			{
				// The localisation key is the journal's path prefix joined directly to the entry
				// text, so the prefix has to carry its own separator.
				string text = _journalData.LocalisationPath + jpiSO.Text;
				localisedString = I2.Loc.ScriptLocalization.Get(text, true, 0, true, false, null, null);
			}

			if (null == OnJournalInteractionSelected)
			{
				return;
			}
			OnJournalInteractionSelected(localisedString);
		}

		private JournalPageInteractionSO GetPageInteractionForPageSection(JournalPageSO journalPageSO, PageSection pageSection)
		{
			switch (pageSection)
			{
				case PageSection.TopLeft: return journalPageSO.TopLeftPageInteraction;
				case PageSection.TopRight: return journalPageSO.TopRightPageInteraction;
				case PageSection.MiddleLeft: return journalPageSO.MidLeftPageInteraction;
				case PageSection.MiddleRight: return journalPageSO.MidRightPageInteraction;
				case PageSection.BottomLeft: return journalPageSO.BottomLeftPageInteraction;
				case PageSection.BottomRight: return journalPageSO.BottomRightPageInteraction;
				default: return null;
			}
		}

		#endregion // Page Collision Event Handlers

		//---------
		void Awake()
		{
			// force dependency injection for components
			this.ExaminableObjectWrapper.Initialise();
		}

		void Start()
		{
		}

		void Update()
		{
			if (null == this.animator)
			{
				return;
			}

			// The animator's IsOpen flag is pushed from the field every frame.
			this.animator.SetBool("IsOpen", this.IsOpen);

			if (this.IsOpen)
			{
				// The page flags are only acted on while open, so a request made while closed
				// waits until the journal opens.
				if (this.goToNextPage)
				{
					this.ChangePage(true);
					this.goToNextPage = false;
				}

				if (this.goToPrevPage)
				{
					this.ChangePage(false);
					this.goToPrevPage = false;
				}
			}
		}

		public event OnShowComplete OnShowCompleteCallback;
		public event OnHideComplete OnHideCompleteCallback;

		/// <summary>
		/// Displays this examinable object.
		/// </summary>
		public void Show()
		{
			Open();
		}

		/// <summary>
		/// Hides this examinable object.
		/// </summary>
		public void Hide()
		{
			Close();
		}

		public void HideOnStartup()
		{
			OnCloseComplete();
		}

		/// <summary>
		/// Initialisation function. Exists as a separate entity from Awake so that it can be invoked explicitly
		/// through the IExaminableObject interface.
		/// </summary>
		void IExaminableObject.Initialise()
		{
			this.animator = GetComponentInChildren<Animator>(true);
		}

		/// <summary>
		/// Gets or sets the journal data for this object.
		/// </summary>
		public JournalSO JournalData
		{
			get { return _journalData; }
			set { _journalData = value; }
		}

		//---------

		/// <summary>
		/// Initialises journal data.
		/// </summary>
		private void InitialiseJournalData()
		{
			// NextPageExists compares against this count captured at open time, so pages added
			// later are not reachable until the journal is reopened.
			numPageDataItems = ActivePageDataList.Length;

			// NOTE: Always initialise to the first page
			leftPageDataIndex = 0;
			// The first spread is always pages 0 and 1; with fewer pages the inside-cover textures
			// are only set where data exists.
			rightPageDataIndex = 1;

			// Set the default texture as per the first page...
			if (ActivePageDataList.Length > leftPageDataIndex)
			{
				SetPageTexture(leftInsideCoverIndex, ActivePageDataList[leftPageDataIndex].PageTexture);

				if (ActivePageDataList.Length > rightPageDataIndex)
				{
					SetPageTexture(rightInsideCoverIndex, ActivePageDataList[rightPageDataIndex].PageTexture);
				}
			}

			SetPageVisibility(false);

			goToNextPage = goToPrevPage = false;
			turnDirection = 0;
		}

		//---------


		public void SetCamera(Camera camera)
		{
			_camera = camera;
		}

		/// <summary>
		/// Function that initialises the page boundaries in order to compare where to put the icons and highlights on mouse over.
		/// </summary>
		void InitialisePageColliders()
		{
			// Icons, parent object and collision callbacks are built once; reopening reuses them
			// instead of registering the handlers a second time.
			if (pageCollidersInitialised)
			{
				return; // abort because page colliders are already setup...
			}

			// Define the page boundaries.
			JournalPageTemplate jpt = new JournalPageTemplate();
			int numHoverIcons = jpt.HorizontalCells * jpt.VerticalCells; // pre-generating this n number of icons...
			string parentName = _journalData.Name;
			// Everything the hover icons need hangs under this parent so EnableInteractionIcons
			// can toggle all of them at once.
			hoverIconParent = new GameObject(parentName);

			Transform hoverIconParentTransform = hoverIconParent.transform;
			hoverIconParentTransform.SetParent(Singleton<HUD>.Instance.InventoryJournalHoverIconRoot);
			hoverIconParentTransform.localScale = Vector3.one;
			hoverIconParentTransform.localPosition = Vector3.zero;
			hoverIconParentTransform.localRotation = Quaternion.identity;


			InitialisePageHoverIcons(numHoverIcons, ref rightPageHoverIcons);
			_rightPageCollisionController.Initialise(jpt, _camera);
			this._rightPageCollisionController.RegisterPageCollisionCallback(OnRightPageCollision);

			InitialisePageHoverIcons(numHoverIcons, ref leftPageHoverIcons);
			_leftPageCollisionController.Initialise(jpt, _camera);
			this._leftPageCollisionController.RegisterPageCollisionCallback(OnLeftPageCollision);

			this.pageCollidersInitialised = true;
		}

		/// <summary>
		/// Initialises the page hover icons as per a number of required icons.
		/// </summary>
		/// <param name="nNumHoverIcons">The numeric value of hover icons required.</param>
		/// <param name="pageHoverIcons">The array of hover icons to initialise.</param>
		void InitialisePageHoverIcons(int nNumHoverIcons, ref GameObject[] pageHoverIcons)
		{
			pageHoverIcons = new GameObject[nNumHoverIcons];
			for (int i = 0; i < pageHoverIcons.Length; ++i)
			{
				GameObject hoverIcon = new GameObject();

				Transform hoverIconTransform = hoverIcon.transform;
				hoverIconTransform.SetParent(hoverIconParent.transform);
				hoverIconTransform.localScale = Vector3.one;

				hoverIcon.AddComponent<CanvasRenderer>();
				JournalIconController jic = hoverIcon.AddComponent<JournalIconController>();
				journalIconControllers.AddUnique(jic);

				GameObject hoverIconTargetPosGO = new GameObject("JournalPageHoverIconTargetPos_TempGO_" + i);
				hoverIconTargetPosGO.transform.SetParent(hoverIconParent.transform);
				iconTargets.Add(hoverIconTargetPosGO);

				jic.Initialise(hoverIconSprite, hoverIconTargetPosGO, Singleton<HUD>.Instance.Canvas, _camera);

				pageHoverIcons[i] = hoverIcon;
				hoverIcon.SetActive(false);
				// Every icon gets an entry here, so each controller is a unique key and this runs
				// only once per controller.
				iconPageSections.Add(jic, new List<PageSection>());
			}
		}

		/// <summary>
		/// Updates various page icons and hover icons to the current page data.
		/// </summary>
		void UpdatePageIcons()
		{
			// Clean up existing bindings...
			foreach (JournalPageInteractionSO journalPageInteractionSO in this.leftJournalPageInteractions)
			{
				UnregisterInteractionCallbacksWithGui(journalPageInteractionSO.Interaction.Interaction.Get());
			}
			this.leftJournalPageInteractions.Clear();
			// The map is cleared once here and filled by both the left and right loops; clearing
			// it again before the right loop would lose the left entries.
			this.journalPageInteractionToIconControllerMap.Clear();
			this._leftPageCollisionController.UnregisterAllMouseEvents();

			// Re-establish page configuration...
			this.leftJournalPageInteractions.AddUnique(LeftPageData.TopLeftPageInteraction);
			this.leftJournalPageInteractions.AddUnique(LeftPageData.TopRightPageInteraction);
			this.leftJournalPageInteractions.AddUnique(LeftPageData.MidLeftPageInteraction);
			this.leftJournalPageInteractions.AddUnique(LeftPageData.MidRightPageInteraction);
			this.leftJournalPageInteractions.AddUnique(LeftPageData.BottomLeftPageInteraction);
			this.leftJournalPageInteractions.AddUnique(LeftPageData.BottomRightPageInteraction);

			// Establish interactions and bindings...
			int iconIterator = 0;
			foreach (JournalPageInteractionSO jpiSO in this.leftJournalPageInteractions)
			{
				IInteraction interaction = jpiSO.Interaction.Interaction.Get();

				// The icon index continues from the left page into the right page loop, so one
				// pool serves both pages: left entries take icons 0..n-1, right entries n onward.
				// The pool holds HorizontalCells*VerticalCells icons, generated once per page, so
				// the total distinct interactions must not exceed that count.
				JournalIconController icon = this.journalIconControllers[iconIterator];
				this.journalPageInteractionToIconControllerMap.Add(jpiSO, icon);
				icon.SetupForPage(interaction);

				// Register the page collision events to show / toggle the icon when this page section is being used...
				foreach (PageSection pageSection in LeftPageData.PageSectionLists[jpiSO])
				{
					this._leftPageCollisionController.RegisterMouseEventsWithPageSection(pageSection, icon.OnMouseOver, icon.OnMouseExit, interaction);
				}

				// Position the icon within the world space at the specified location OR via the automatic calculation...
				Transform iconTargetTransform = iconTargets[iconIterator].transform;
				Vector3 iconTargetPosition;
				// With no fixed location the icon sits at the middle of the bounding box of all
				// sections using this interaction. Example: centres at x=0 and x=2 give x=1.
				if (jpiSO.IconLocation == PageSection.None)
				{
					Vector3 worldSpaceLocation = GetCentrePointFromPageSections(this._leftPageCollisionController, LeftPageData.PageSectionLists[jpiSO].ToArray());
					iconTargets[iconIterator].transform.position = worldSpaceLocation;

					iconTargetPosition = worldSpaceLocation;
				}
				else
				{
					iconTargetPosition = this._leftPageCollisionController.GetCentrePointForPageSection(jpiSO.IconLocation);
				}
				iconTargetTransform.position = iconTargetPosition;

				this.RegisterInteractionCallbacksWithGui(jpiSO.Interaction.Interaction.Get());
				++iconIterator;
			}

			// -------------
			foreach (JournalPageInteractionSO jpiSO in this.rightJournalPageInteractions)
			{
				UnregisterInteractionCallbacksWithGui(jpiSO.Interaction.Interaction.Get());
			}

			this.rightJournalPageInteractions.Clear();
			this._rightPageCollisionController.UnregisterAllMouseEvents();
			this.rightJournalPageInteractions.AddUnique(RightPageData.TopLeftPageInteraction);
			this.rightJournalPageInteractions.AddUnique(RightPageData.TopRightPageInteraction);
			this.rightJournalPageInteractions.AddUnique(RightPageData.MidLeftPageInteraction);
			this.rightJournalPageInteractions.AddUnique(RightPageData.MidRightPageInteraction);
			this.rightJournalPageInteractions.AddUnique(RightPageData.BottomLeftPageInteraction);
			this.rightJournalPageInteractions.AddUnique(RightPageData.BottomRightPageInteraction);

			foreach (JournalPageInteractionSO jpiSO in this.rightJournalPageInteractions)
			{
				IInteraction interaction = jpiSO.Interaction.Interaction.Get();

				JournalIconController icon = this.journalIconControllers[iconIterator];
				this.journalPageInteractionToIconControllerMap.Add(jpiSO, icon);
				icon.SetupForPage(interaction);

				foreach (PageSection pageSection in RightPageData.PageSectionLists[jpiSO])
				{
					this._rightPageCollisionController.RegisterMouseEventsWithPageSection(pageSection, icon.OnMouseOver, icon.OnMouseExit, interaction);
				}

				// Position the icon within the world space at the specified location OR via the automatic calculation...
				Transform iconTargetTransform = iconTargets[iconIterator].transform;
				Vector3 iconTargetPosition;
				if (jpiSO.IconLocation == PageSection.None)
				{
					Vector3 worldSpaceLocation = GetCentrePointFromPageSections(this._rightPageCollisionController, RightPageData.PageSectionLists[jpiSO].ToArray());
					iconTargets[iconIterator].transform.position = worldSpaceLocation;

					iconTargetPosition = worldSpaceLocation;
				}
				else
				{
					iconTargetPosition = this._rightPageCollisionController.GetCentrePointForPageSection(jpiSO.IconLocation);
				}
				iconTargetTransform.position = iconTargetPosition;

				this.RegisterInteractionCallbacksWithGui(jpiSO.Interaction.Interaction.Get());
				++iconIterator;
			}
		}

		private void RegisterInteractionCallbacksWithGui(IInteraction interaction)
		{
			Singleton<HUD>.Instance.InGameJournalDialogue.RegisterInteractionCallbacks(interaction);
		}

		private void UnregisterInteractionCallbacksWithGui(IInteraction interaction)
		{
			Singleton<HUD>.Instance.InGameJournalDialogue.UnregisterInteractionCallbacks(interaction);
		}

		/// <summary>
		/// Gets the centre point of a number of page sections in world space.
		/// </summary>
		/// <param name="pcc">The PageCollisionController instance to use to convert corners to world space...</param>
		/// <param name="pageSections">The page sections that we wish to find centres for.</param>
		Vector3 GetCentrePointFromPageSections(PageCollisionController pcc, PageSection[] pageSections)
		{
			if (null == pageSections)
			{
				return Vector3.zero;
			}

			float largestX = 0f;
			float largestY = 0f;
			float largestZ = 0f;

			float smallestX = 0f;
			float smallestY = 0f;
			float smallestZ = 0f;

			bool isFirstPoint = true;
			foreach (PageSection ps in pageSections)
			{
				Vector3 point = pcc.GetCentrePointForPageSection(ps);

				// The first point seeds both min and max; seeding with zero would pull the box
				// toward the origin. An empty array leaves everything zero and returns the origin.
				if (isFirstPoint)
				{
					// small initial basis
					smallestX = largestX = point.x;
					smallestY = largestY = point.y;
					smallestZ = largestZ = point.z;
					isFirstPoint = false;
					continue;
				}

				smallestX = Mathf.Min(point.x, smallestX);
				largestX = Mathf.Max(point.x, largestX);

				smallestY = Mathf.Min(point.y, smallestY);
				largestY = Mathf.Max(point.y, largestY);

				smallestZ = Mathf.Min(point.z, smallestZ);
				largestZ = Mathf.Max(point.z, largestZ);
			}

			Vector3 smallestVector = new Vector3(smallestX, smallestY, smallestZ);
			Vector3 largestVector = new Vector3(largestX, largestY, largestZ);

			// Midpoint of the box: min + half the extent.
			return smallestVector + (largestVector - smallestVector) * 0.5f;
		}

		/// <summary>
		/// Sets the page texture.
		/// </summary>
		/// <param name="pageNumber">The page number to set.</param>
		/// <param name="texture">The texture to assign.</param>
		void SetPageTexture(int pageNumber, Texture texture)
		{
			// offset to 1 index
			int modPageNumber = pageNumber + 1;

			// find skinned mesh renderers and all materials applied
			SkinnedMeshRenderer[] skinnedMeshRenderers = GetComponentsInChildren<SkinnedMeshRenderer>(true);
			bool bAppliedTexture = false;
			foreach (SkinnedMeshRenderer smr in skinnedMeshRenderers)
			{
				// NOTE: Can't use SMR.material as it only applies to materials index 0 (weird but fine)
				Material[] materials = smr.materials;
				foreach (Material material in materials)
				{
					// Find materials that match our name template and update accordingly
					if (material.name.Contains("JournalPage" + modPageNumber))
					{
						material.SetTexture("_MainTex", texture);
						bAppliedTexture = true;
					}
					// Special exceptions for new journal textures that refer to the 'front cover'
					else if (pageNumber == leftInsideCoverIndex && material.name.Contains("NewspaperLeft"))
					{
						material.SetTexture("_MainTex", texture);
						bAppliedTexture = true;
					}
					else if (pageNumber == rightInsideCoverIndex && material.name.Contains("NewspaperRight"))
					{
						material.SetTexture("_MainTex", texture);
						bAppliedTexture = true;
					}
				}

				// The flag is never reset between renderers, so once any renderer is changed every
				// later one is also reassigned.
				if (bAppliedTexture)
				{
					//apply change
					smr.materials = materials;
				}
			}

			if (false == bAppliedTexture)
			{
				Debug.LogErrorFormat(
					"Journal '{0}' does not contain correctly-named page materials. Cannot apply texture to page number {1}. Expecting material name to follow this format: 'JournalPage<PAGENUMBER>', 'NewspaperRight' or 'NewspaperLeft'",
					base.name, pageNumber);
			}
		}

		/// <summary>
		/// Changes page to the next or previous page (forward or back).
		/// </summary>
		/// <param name="forward">If set to <c>true</c> forward.</param>
		public void ChangePage(bool forward)
		{
			// Disable page if only a single page exists.
			if (ActivePageDataList.Length < 2)
			{
				return;
			}

			// If page data not set or if the page is animating, return.
			if (forward && !NextPageExists)
			{
				return;
			}

			if (!forward && !PreviousPageExists)
			{
				return;
			}

			// A second turn in either direction is refused until PageTurnFinished resets
			// turnDirection to 0.
			if (0 != turnDirection)
			{
				return;
			}

			if (forward)
			{
				SetPageTexture(leftPageIndex, ActivePageDataList[RightPageDataIndex].PageTexture);
				SetPageTexture(rightPageIndex, ActivePageDataList[LeftPageDataIndex + 2].PageTexture);
				SetPageTexture(rightInsideCoverIndex, ActivePageDataList[RightPageDataIndex + 2].PageTexture);

				// Both indices move together so right always stays left+1 (0/1, 2/3, ...).
				leftPageDataIndex += 2;
				rightPageDataIndex += 2;
			}
			else
			{
				// Backward turn mirrors the forward case: the current left page goes on the right
				// turning leaf and the left inside cover is preloaded with left-2. Example: pages
				// 2/3 become 0/1.
				SetPageTexture(rightPageIndex, ActivePageDataList[LeftPageDataIndex].PageTexture);
				SetPageTexture(leftInsideCoverIndex, ActivePageDataList[LeftPageDataIndex - 2].PageTexture);
				SetPageTexture(leftPageIndex, ActivePageDataList[RightPageDataIndex - 2].PageTexture);

				leftPageDataIndex -= 2;
				rightPageDataIndex -= 2;
			}

			// Icons and mouse bindings are dropped here because they refer to the old spread;
			// PageTurnFinished rebuilds them for the new indices.
			DisableInteractionIcons();
			_leftPageCollisionController.UnregisterAllMouseEvents();
			_rightPageCollisionController.UnregisterAllMouseEvents();

			turnDirection = forward ? 1 : -1;
			animator.SetTrigger(forward ? "PageTurnForward" : "PageTurnBack");
			AkSoundEngine.PostEvent(AkEventId.PLAY_JOURNAL_TURN_PAGE, this.gameObject);
		}

		/// <summary>
		/// Callback for when the page turn animation has finished.
		/// </summary>
		public void PageTurnFinished()
		{
			// After the animation the inside covers are set to the final spread so they match once
			// the turning leaf is hidden again.
			SetPageTexture(leftInsideCoverIndex, ActivePageDataList[leftPageDataIndex].PageTexture);
			SetPageTexture(rightInsideCoverIndex, ActivePageDataList[rightPageDataIndex].PageTexture);

			turnDirection = 0;
			SetPageVisibility(false);
			// UpdatePageIcons reads LeftPageData/RightPageData, so it has to run after the indices
			// have changed and the turn has ended.
			UpdatePageIcons();
			EnableInteractionIcons();

			if (null == OnPageTurnComplete)
			{
				return;
			}

			OnPageTurnComplete();
		}

		/// <summary>
		/// Indicates whether a previous page exists.
		/// </summary>
		public bool PreviousPageExists { get { return leftPageDataIndex > 0; } }

		/// <summary>
		/// Indicates whether a next page exists.
		/// </summary>
		public bool NextPageExists { get { return rightPageDataIndex < numPageDataItems - 1; } }

		public JournalPageSO[] RawPageDataList
		{
			get { return _journalData.RawJournalPages; }
		}

		public JournalPageSO[] ActivePageDataList
		{
			get { return _journalData.JournalPages; }
		}

		public int LeftPageDataIndex { get { return leftPageDataIndex; } }
		public int RightPageDataIndex { get { return rightPageDataIndex; } }

		public Vector3[] PageBounds { get { return pageBounds; } }

		public bool CanSetAnimatorTrigger { get { return animator && animator.isActiveAndEnabled && animator.runtimeAnimatorController; } }

		/// <summary>
		/// Sets the visibility of the turn page hiearchy - this is turned off when only 1 or no pages exist
		/// </summary>
		/// <param name="visibility">If set to <c>true</c> makes the renderer visible.</param>
		public void SetPageVisibility(bool visibility)
		{
			if (null == TurnPage)
			{
				return;
			}

			Renderer[] renderers = TurnPage.GetComponentsInChildren<Renderer>();
			foreach (Renderer renderer in renderers)
			{
				renderer.enabled = visibility;
			}
		}

		/// <summary>
		/// Cover to spine variable
		/// </summary>
		int leftPageIndex = 1;
		int rightPageIndex = 2;
		int rightInsideCoverIndex = 3;

		private Animator animator;

		[SerializeField] private PageCollisionController _rightPageCollisionController;
		[SerializeField] private PageCollisionController _leftPageCollisionController;

		private List<JournalIconController> journalIconControllers = new List<JournalIconController>();

		List<GameObject> iconTargets = new List<GameObject>();

		private Camera _camera;

		private List<JournalPageInteractionSO> leftJournalPageInteractions = new List<JournalPageInteractionSO>();
		private List<JournalPageInteractionSO> rightJournalPageInteractions = new List<JournalPageInteractionSO>();
		private Dictionary<JournalPageInteractionSO, JournalIconController> journalPageInteractionToIconControllerMap =
			new Dictionary<JournalPageInteractionSO, JournalIconController>();

		private Dictionary<JournalIconController, List<PageSection>> iconPageSections = new Dictionary<JournalIconController, List<PageSection>>();

		bool isInitialised = false;
		bool pageCollidersInitialised = false;

		// sub functions ------

		public void Open()
		{
			// turn on for initialisation
			gameObject.SetActive(true);

			InitialiseJournalData();

			// Without an animator no animation event will arrive, so the open is completed right
			// away.
			if (null == this.animator)
			{
				this.OnOpenComplete();
				return;
			}

			this.animator.SetTrigger("Open");

			// Starting a new sound clears both handles first; the end-of-event callback clears its
			// own handle again.
			if (false == string.IsNullOrEmpty(this._journalData.JournalOpenSound))
			{
				if (this.IsCloseJournalSoundPlaying)
				{
					this.closeJournalAudioHandle = 0u;
				}

				if (this.IsOpenJournalSoundPlaying)
				{
					this.openJournalAudioHandle = 0u;
				}

				AkCallbackManager.EventCallback oneShotCallback = new AkCallbackManager.EventCallback((o1, o2, o3) =>
				{
					this.OnOpenJournalAudioComplete();
				});
				this.openJournalAudioHandle = AkSoundEngine.PostEvent(this._journalData.JournalOpenSound, this.gameObject, (uint)AkCallbackType.AK_EndOfEvent,
					oneShotCallback, null);
			}
		}

		private bool IsOpenJournalSoundPlaying { get { return 0u != this.openJournalAudioHandle; } }

		private bool IsCloseJournalSoundPlaying { get { return 0u != this.closeJournalAudioHandle; } }

		private void OnOpenJournalAudioComplete()
		{
			this.openJournalAudioHandle = 0u;
		}

		private void OnCloseJournalAudioComplete()
		{
			this.closeJournalAudioHandle = 0u;
		}

		/// <summary>
		/// Called at the end of the journal open animation through animation events
		/// (Journal_Open.anim)
		/// </summary>
		public void OnOpenComplete()
		{
			// IsOpen is set before the page setup so Update can start handling page turns on the
			// next frame.
			IsOpen = true;
			InitialisePageColliders();
			UpdatePageIcons();
			EnableInteractionIcons();
			EnablePageColliders();

			if (null == OnShowCompleteCallback)
			{
				return;
			}

			OnShowCompleteCallback();
		}

		/// <summary>
		/// Closes the journal, playing the close animation and sound when possible.
		/// </summary>
		public void Close()
		{
			// already closed...
			if (!IsOpen)
			{
				return;
			}

			DisableInteractionIcons();
			DisablePageColliders();

			// Without a usable animator no Close event will arrive, so the hide completes at once.
			if (this.CanSetAnimatorTrigger)
			{
				animator.SetTrigger("Close");

				if (false == string.IsNullOrEmpty(this._journalData.JournalCloseSound))
				{
					if (this.IsCloseJournalSoundPlaying)
					{
						this.closeJournalAudioHandle = 0u;
					}

					if (this.IsOpenJournalSoundPlaying)
					{
						this.openJournalAudioHandle = 0u;
					}

					AkCallbackManager.EventCallback oneShotCallback = new AkCallbackManager.EventCallback((o1, o2, o3) =>
					{
						this.OnCloseJournalAudioComplete();
					});
					this.closeJournalAudioHandle = AkSoundEngine.PostEvent(this._journalData.JournalCloseSound, this.gameObject,
						(uint)AkCallbackType.AK_EndOfEvent, oneShotCallback, null);
				}
			}
			else
			{
				OnCloseComplete();
			}
		}

		/// <summary>
		/// Called at the end of the journal close animation through animation events
		/// (Journal_Close.anim)
		/// </summary>
		public void OnCloseComplete()
		{
			IsOpen = false;
			gameObject.SetActive(false);

			if (null == OnHideCompleteCallback)
			{
				return;
			}

			OnHideCompleteCallback();
		}

		/// <summary>
		/// Shows the next page.
		/// </summary>
		public void ShowNextPage()
		{
			// Only the flag is set here; Update performs the turn while open. A missing page plays
			// the fail sound instead.
			if (NextPageExists)
			{
				goToNextPage = true;
			}
			else
			{
				AkSoundEngine.PostEvent(AkEventId.PLAY_JOURNAL_TURN_PAGE_FAIL, this.gameObject);
			}
		}

		/// <summary>
		/// Shows the previous page.
		/// </summary>
		public void ShowPrevPage()
		{
			if (PreviousPageExists)
			{
				goToPrevPage = true;
			}
			else
			{
				AkSoundEngine.PostEvent(AkEventId.PLAY_JOURNAL_TURN_PAGE_FAIL, this.gameObject);
			}
		}

		public void EnableInteractionIcons()
		{
			EnableInteractionIcons(true);
		}

		public void DisableInteractionIcons()
		{
			EnableInteractionIcons(false);
		}

		private void EnableInteractionIcons(bool bShow)
		{
			// Assumes InitialisePageColliders already created the parent, which happens on the
			// first completed open.
			hoverIconParent.gameObject.SetActive(bShow);
		}


		public void EnablePageColliders()
		{
			EnablePageColliders(true);
		}

		public void DisablePageColliders()
		{
			EnablePageColliders(false);
		}

		public void EnablePageColliders(bool bEnable)
		{
			if (bEnable)
			{
				_leftPageCollisionController.Enable();
				_rightPageCollisionController.Enable();
			}
			else
			{
				_leftPageCollisionController.Disable();
				_rightPageCollisionController.Disable();
			}
		}

		#region Dev Testing

		[Header("Dev Testing")]
		[SerializeField] bool goToNextPage;
		[SerializeField] bool goToPrevPage;

		#endregion // Dev Testing

		// pre-init
		int leftPageDataIndex;
		int rightPageDataIndex;
		int numPageDataItems;
		int turnDirection;
		int leftInsideCoverIndex;

		private GameObject hoverIconParent;
		GameObject[] leftPageHoverIcons = null;
		GameObject[] rightPageHoverIcons = null;

		public void RequestPageRefresh()
		{
			this._journalData.RequestPageRefresh();
		}

		private uint openJournalAudioHandle; // Set by the AKSoundEngine.PostEvent() calls...
		private uint closeJournalAudioHandle; // Set by the AKSoundEngine.PostEvent() calls...
	} // end class
} // end namespace
