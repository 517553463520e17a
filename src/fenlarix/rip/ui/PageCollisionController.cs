/*
 * Splits a page area, given by four corner objects, into a grid of quad mesh colliders with one
 * per page section of a journal page template. Collisions on those colliders are passed on to
 * registered listeners. Initialise stores the template and camera, places the corners in a vertex
 * grid, fills the grid by linear interpolation, then builds a collider for each cell. Each
 * PageCollider calls back into OnPageCollision, which notifies listeners only for sections that
 * have an active interaction registered through RegisterMouseEventsWithPageSection. Lookup tables
 * map sections to colliders, centre points and interactions, and map colliders to their mouse
 * handlers so the handlers can be unhooked later.
 */
namespace fenlarix.rip.ui
{
	using System.Collections.Generic;
	
	using UnityEngine;
	using UnityEngine.EventSystems;

	public sealed class PageCollisionController : MonoBehaviour
	{
		private Camera _camera;
		/// <summary>
		/// Corner objects in the order top-left, top-right, bottom-right, bottom-left; four entries
		/// are read, and their world positions become the corner vertices of the grid.
		/// </summary>
		[SerializeField] private GameObject[] _pageBounds;
		/// <summary>
		/// Listeners called by OnPageCollision with the section that was hit.
		/// </summary>
		private List<PageCollisionEvent> _pageCollisionCallbacks = new List<PageCollisionEvent>();
		
		private float _midPointX;
		private float _midPointY;
		
		private float _cellWidth;
		private float _cellHeight;

		private Transform _topLeft;
		private Transform _topRight;
		private Transform _bottomRight;
		private Transform _bottomLeft;

		private int _gridCellsAcross;
		private int _gridCellsUp;

		private int _numHorizontalVerts;
		private int _numVerticalVerts;

		private int _lastVertColumnIndex;
		private int _lastVertRowIndex;
		
		/// <summary>
		/// Every collider GameObject made by CreateMeshForGridCell, kept so a refresh in Update can
		/// destroy them before rebuilding.
		/// </summary>
		private List<GameObject> gameObjList = new List<GameObject>();

		/// <summary>
		/// Grid vertices indexed [row, column] and sized (cells up + 1) by (cells across + 1); row
		/// 0 is the top edge and column 0 the left edge, matching where the corners are placed.
		/// </summary>
		private Vector3[,] _verts;

		/// <summary>
		/// Inspector flag: when set, Update rebuilds all colliders once from the stored settings
		/// and then clears it.
		/// </summary>
		[SerializeField] private bool bRefresh;

		public bool MemberVariablesInitialised { get; set; }
		public bool VertsInitialised { get; set; }

		private bool EdgePointsInitialised { get; set; }
		private bool MidPointsInitialised { get; set; }

		
		/// <summary>
		/// Colliders indexed [row, column] like the cells; Enable iterates this array, so
		/// Initialise must have allocated it first.
		/// </summary>
		private PageCollider[,] _pageColliders;
		private JournalPageTemplate _journalPageTemplate;

		private Vector3[,] _pageCentrePoints;

		private Dictionary<PageSection, PageCollider> _pageCollider_LUT = new Dictionary<PageSection, PageCollider>();
		/// <summary>
		/// One enter handler per collider, remembered so UnregisterAllMouseEvents can unsubscribe
		/// exactly the delegate that was added.
		/// </summary>
		private Dictionary<PageCollider, PageMouseEvent> _onMouseEnterEvent_LUT = new Dictionary<PageCollider, PageMouseEvent>();
		private Dictionary<PageCollider, PageMouseEvent> _onMouseExitEvent_LUT = new Dictionary<PageCollider, PageMouseEvent>();
		private Dictionary<PageSection, Vector3> _pageCentrePoint_LUT = new Dictionary<PageSection, Vector3>();
		/// <summary>
		/// Sections whose collisions are forwarded; OnPageCollision ignores any section that has no
		/// entry here.
		/// </summary>
		private Dictionary<PageSection, IInteraction> _pageSectionInteraction_LUT = new Dictionary<PageSection, IInteraction>();

		public Dictionary<PageSection, PageCollider> PageColliderLut
		{
			get { return this._pageCollider_LUT; }
		}

		/// <summary>
		/// Returns the bounds centre computed when the section's cell was built; throws
		/// KeyNotFoundException for a section that has no cell in the template.
		/// </summary>
		public Vector3 GetCentrePointForPageSection(PageSection pageSection)
		{
			return _pageCentrePoint_LUT[pageSection];
		}

		/// <summary>
		/// Detaches every stored enter and exit handler from its collider before clearing both
		/// tables, then clears the interactions, so no section forwards collisions until it is
		/// registered again.
		/// </summary>
		public void UnregisterAllMouseEvents()
		{
			foreach (KeyValuePair<PageCollider, PageMouseEvent> lutPair in this._onMouseEnterEvent_LUT)
			{
				lutPair.Key.OnMouseEnter -= lutPair.Value;
			}
			
			this._onMouseEnterEvent_LUT.Clear();

			foreach (KeyValuePair<PageCollider, PageMouseEvent> lutPair in this._onMouseExitEvent_LUT)
			{
				lutPair.Key.OnMouseExit -= lutPair.Value;
			}
			
			this._onMouseExitEvent_LUT.Clear();
			this._pageSectionInteraction_LUT.Clear();
		}
		
		/// <summary>
		/// Subscribes the handlers to the section's collider and records the interaction.
		/// Dictionary.Add throws ArgumentException if the collider or section is already
		/// registered, so UnregisterAllMouseEvents must run before a section is registered again.
		/// </summary>
		public void RegisterMouseEventsWithPageSection(PageSection pageSection, PageMouseEvent onMouseEnterCallback, PageMouseEvent onMouseExitCallback, IInteraction interaction)
		{
			if (!PageColliderLut.ContainsKey(pageSection))
			{
				Debug.LogError("Page collider for page section " + pageSection + " not initialised - check setup!");
				return;
			}
			
			PageCollider pageCollider = PageColliderLut[pageSection];
			
			pageCollider.OnMouseEnter += onMouseEnterCallback;
			this._onMouseEnterEvent_LUT.Add(pageCollider, onMouseEnterCallback);
			pageCollider.OnMouseExit += onMouseExitCallback;
			this._onMouseExitEvent_LUT.Add(pageCollider, onMouseExitCallback);

			this._pageSectionInteraction_LUT.Add(pageSection, interaction);
		}

		/// <summary>
		/// Callback given to every PageCollider. A null interaction entry is removed, so later hits
		/// on that section stop at the first check; an inactive interaction stays registered but
		/// suppresses the callbacks.
		/// </summary>
		public void OnPageCollision(PageSection pageSection)
		{
			if (!this._pageSectionInteraction_LUT.ContainsKey(pageSection))
			{
				return;
			}

			IInteraction pageInteraction = this._pageSectionInteraction_LUT[pageSection];

			if (pageInteraction == null)
			{
				this._pageSectionInteraction_LUT.Remove(pageSection);
				return;
			}
			
			if (!pageInteraction.Active)
			{
				return;
			}
			
			foreach (PageCollisionEvent pageCollisionCallback in _pageCollisionCallbacks)
			{
				pageCollisionCallback(pageSection);
			}
		}

		public void OnPageHover(PageSection pageSection)
		{

		}

		public void RegisterPageCollisionCallback(PageCollisionEvent callback)
		{
			_pageCollisionCallbacks.AddUnique(callback);
		}

		public void UnregisterPageCollisionCallback(PageCollisionEvent callback)
		{
			_pageCollisionCallbacks.Remove(callback);
		}

		public void Enable()
		{
			this.Enable(true);
		}

		public void Disable()
		{
			this.Enable(false);
		}

		/// <summary>
		/// Toggles the GameObject of every collider in the grid; throws if called before the
		/// collider array exists.
		/// </summary>
		public void Enable(bool bEnable)
		{
			foreach (PageCollider pageCollider in this._pageColliders)
			{
				pageCollider.gameObject.SetActive(bEnable);
			}
		}

		void Start()
		{
			
		}
		
		/// <summary>
		/// Rebuild path for the inspector flag. It reuses the camera, cell counts and bound objects
		/// from the last initialisation, and CreateMeshForGridCell still reads the template, so
		/// Initialise must have run first. Existing lookup entries are overwritten per section
		/// rather than cleared.
		/// </summary>
		void Update()
		{
			if (!this.bRefresh)
			{
				return;
			}

			foreach (GameObject gameObj in gameObjList)
			{
				UnityEngine.Object.Destroy(gameObj);
			}
			
			gameObjList.Clear();

			InitialiseMemberVariables(this._camera, this._gridCellsAcross, this._gridCellsUp, this._pageBounds);

			InitialiseVerts();
			for (int nRow = 0; nRow < this._gridCellsUp; nRow++)
			{
				for (int nColumn = 0; nColumn < this._gridCellsAcross; nColumn++)
				{
					CreateMeshForGridCell(nColumn, nRow);
				}
			}

			this.bRefresh = false;
		}

		public bool Initialise(JournalPageTemplate template, Camera camera)
		{
			return this.Initialise(template, camera, this._pageBounds);
		}

		/// <summary>
		/// The steps must run in this order: member setup places the corners that InitialiseVerts
		/// interpolates from, and the vertex grid must be complete before any cell mesh reads it.
		/// Returns false if either setup stage reports failure.
		/// </summary>
		private bool Initialise(JournalPageTemplate template, Camera camera, GameObject[] pageBounds)
		{
			this._camera = camera;
			this._journalPageTemplate = template;
			
			int gridCellsAcross = this._journalPageTemplate.HorizontalCells;
			int gridCellsUp = this._journalPageTemplate.VerticalCells;

			InitialiseMemberVariables(this._camera, gridCellsAcross, gridCellsUp, pageBounds);
			if (!MemberVariablesInitialised)
			{
				return false;
			}

			InitialiseVerts();
			if (!VertsInitialised)
			{
				return false;
			}

			for (int nRow = 0; nRow < this._gridCellsUp; nRow++)
			{
				for (int nColumn = 0; nColumn < this._gridCellsAcross; nColumn++)
				{
					CreateMeshForGridCell(nColumn, nRow);
				}
			}

			return true;
		}

		/// <summary>
		/// Builds the quad for the cell at (column, row) from its four surrounding vertices; for
		/// example, cell (2, 1) uses verts [1,2], [1,3], [2,3] and [2,2]. The template lists
		/// sections row by row, so the section index is row * HorizontalCells + column; with 3
		/// cells across, cell (2, 1) maps to index 5.
		/// </summary>
		private void CreateMeshForGridCell(int nHorizontalIndex, int nVerticalIndex)
		{
			// Create a gameObj for the collider - add all required components
			GameObject goPageCollider = new GameObject("JournalPageColliderGO_Mesh_" + nHorizontalIndex + "_" + nVerticalIndex);

			MeshFilter meshFilter = goPageCollider.AddComponent<MeshFilter>();
			MeshRenderer meshRenderer = goPageCollider.AddComponent<MeshRenderer>();

			Mesh mesh = new Mesh()
			{
				name = "PageCollider" + nHorizontalIndex + "_" + nVerticalIndex
			};
			
			// Vertices run top-left, top-right, bottom-right, bottom-left around the cell.
			Vector3[] meshVerts = new Vector3[4];
			meshVerts[0] = this._verts[nVerticalIndex, nHorizontalIndex];
			meshVerts[1] = this._verts[nVerticalIndex, nHorizontalIndex + 1];
			meshVerts[2] = this._verts[nVerticalIndex + 1, nHorizontalIndex + 1];
			meshVerts[3] = this._verts[nVerticalIndex + 1, nHorizontalIndex];

			// Triangles (0,1,2) and (0,2,3) split the quad along its top-left to bottom-right
			// diagonal.
			int[] meshTriangles = new int[6];
			
			meshTriangles[0] = 0;
			meshTriangles[1] = 1;
			meshTriangles[2] = 2;
			
			meshTriangles[3] = 0;
			meshTriangles[4] = 2;
			meshTriangles[5] = 3;

			mesh.vertices = meshVerts;
			mesh.triangles = meshTriangles;

			meshFilter.mesh = mesh;


			// The collider uses the same mesh instance as the filter, so the hit area matches the
			// rendered quad.
			MeshCollider meshCollider = goPageCollider.AddComponent<MeshCollider>();
			meshCollider.sharedMesh = mesh;

			// Initialise the PageCollider component
			PageSection pageSection = this._journalPageTemplate.PageSectionList[nVerticalIndex * this._journalPageTemplate.HorizontalCells + nHorizontalIndex];
			PageCollider pageCollider = goPageCollider.AddComponent<PageCollider>();
			pageCollider.Initialise
			(
				new PageCollisionEvent(OnPageCollision),
				pageSection,
				this._camera
			);

			// Place into array based on grid coords
			this._pageColliders[nVerticalIndex, nHorizontalIndex] = pageCollider;
			
			// Grab ref of pageCollider for LUT
			this.PageColliderLut[pageSection] = pageCollider;
			
			// Calc centre point of page section
			Vector3 centreVertex = mesh.bounds.center;
			// The centre of the axis-aligned bounds of the four vertices, stored by grid position
			// and also by section.
			this._pageCentrePoints[nVerticalIndex, nHorizontalIndex] = centreVertex;

			// A refresh rebuilds cells whose sections already have an entry, so the value is
			// replaced instead of added.
			if (this._pageCentrePoint_LUT.ContainsKey(pageSection))
			{
				this._pageCentrePoint_LUT[pageSection] = centreVertex;
			}
			else
			{
				this._pageCentrePoint_LUT.Add(pageSection, centreVertex);
			}
			
			goPageCollider.transform.SetParent(this.transform);
			
			gameObjList.Add(goPageCollider);
		}
		
		/// <summary>
		/// Sets the grid sizes and places only the four corner vertices; the rest of _verts stays
		/// zero until InitialiseVerts fills it. Example: 3 cells across and 2 up give a vertex grid
		/// of 3 rows by 4 columns, whose last row index is 2 and last column index is 3.
		/// </summary>
		private void InitialiseMemberVariables(Camera camera, int gridCellsAcross, int gridCellsUp, GameObject[] pageBounds)
		{
			this._camera = camera;
			
			// The arrays are sized on first use and again whenever the grid size changes.
			if (this._pageColliders == null || this._pageColliders.GetLength(0) != gridCellsUp || this._pageColliders.GetLength(1) != gridCellsAcross)
			{
				this._pageColliders = new PageCollider[gridCellsUp, gridCellsAcross];
				this._pageCentrePoints = new Vector3[gridCellsUp, gridCellsAcross];
			}

			_gridCellsUp = gridCellsUp;
			_gridCellsAcross = gridCellsAcross;

			_numHorizontalVerts = gridCellsAcross + 1;
			_numVerticalVerts = gridCellsUp + 1;

			_lastVertColumnIndex = _numHorizontalVerts - 1;
			_lastVertRowIndex = _numVerticalVerts - 1;
			
			_topLeft = pageBounds[0].transform;
			_topRight = pageBounds[1].transform;
			_bottomRight = pageBounds[2].transform;
			_bottomLeft = pageBounds[3].transform;
			
			Vector3[] corners = new Vector3[4];
			corners[0] = _topLeft.position;
			corners[1] = _topRight.position;
			corners[2] = _bottomRight.position;
			corners[3] = _bottomLeft.position;

			// Reallocated on every call, unlike the collider arrays, so each rebuild starts from a
			// fresh grid.
			_verts = new Vector3[_numVerticalVerts, _numHorizontalVerts];

			_verts[0, 0] = corners[0];
			_verts[0, _lastVertColumnIndex] = corners[1];
			_verts[_lastVertRowIndex, 0] = corners[3];
			_verts[_lastVertRowIndex, _lastVertColumnIndex] = corners[2];

			MemberVariablesInitialised = true;
		}

		/// <summary>
		/// Interior points end up on straight lines between matching edge points, because each
		/// column is interpolated between its already computed top and bottom vertex.
		/// VertsInitialised is set false if an edge row cannot be computed.
		/// </summary>
		private void InitialiseVerts()
		{
			// 1. Fill in the top and bottom rows via averaging from _topLeft and _bottomRight
			// Initialise the first row (top)
			Vector3[] topRow = new Vector3[this._numHorizontalVerts];
			topRow[0] = _verts[0, 0];
			topRow[_lastVertColumnIndex] = _verts[0, _lastVertColumnIndex];
			
			if (!CalculateMidPointFromEndPoints(ref topRow))
			{
				VertsInitialised = false;
				return;
			}
			
			// Copy return value into _verts
			CopyVertsRow(0, ref this._verts, ref topRow);

			// Initialise the last row (bottom)
			Vector3[] bottomRow = new Vector3[this._numHorizontalVerts];
			bottomRow[0] = _verts[_lastVertRowIndex, 0];
			bottomRow[_lastVertColumnIndex] = _verts[_lastVertRowIndex, _lastVertColumnIndex];
			
			if (!CalculateMidPointFromEndPoints(ref bottomRow))
			{
				VertsInitialised = false;
				return;
			}
			
			// Copy return value into _verts
			CopyVertsRow(_lastVertRowIndex, ref this._verts, ref bottomRow);

			// One buffer is reused for every column; its end entries are overwritten before each
			// interpolation.
			Vector3[] leftToRightVerts = new Vector3[this._numVerticalVerts];
			// 2. For each point on top and bottom rows, go down the column calculating the positions
			for (int nHorizontal = 0; nHorizontal < this._numHorizontalVerts; nHorizontal++)
			{
				for (int nVertical = 0; nVertical < this._numVerticalVerts; nVertical++)
				{
					leftToRightVerts[0] = _verts[0, nHorizontal];
					leftToRightVerts[_lastVertRowIndex] = _verts[_lastVertRowIndex, nHorizontal];

					CalculateMidPointFromEndPoints(ref leftToRightVerts);

					// Copy return value into _verts
					CopyVertsColumn(nHorizontal, ref this._verts, ref leftToRightVerts);
				}
			}

			VertsInitialised = true;
		}

		private void CopyVertsRow(int nRowIndex, ref Vector3[,] verts, ref Vector3[] vertsRow)
		{
			for (int nColumn = 0; nColumn < vertsRow.Length; nColumn++)
			{
				verts[nRowIndex, nColumn] = vertsRow[nColumn];
			}
		}

		private void CopyVertsColumn(int nColumnIndex, ref Vector3[,] verts, ref Vector3[] vertsColumn)
		{
			for (int nRow = 0; nRow < vertsColumn.Length; nRow++)
			{
				verts[nRow, nColumnIndex] = vertsColumn[nRow];
			}
		}

		/// <summary>
		/// Fills every element between the first and the last with evenly spaced points on the line
		/// between them: element i becomes start + (end - start) * i / (n - 1). Example: four
		/// elements from (0,0,0) to (3,0,0) get (1,0,0) and (2,0,0) in between. Returns false only
		/// for a null array; arrays shorter than three are left unchanged.
		/// </summary>
		private bool CalculateMidPointFromEndPoints(ref Vector3[] midPoints)
		{
			if (midPoints == null)
			{
				return false;
			}
			
			// Nothing to calculate
			if (midPoints.Length < 3)
			{
				return true;
			}

			// Work out calc variables
			int numElements = midPoints.Length;
			int lastElementIndex = numElements - 1;
			int intervals = numElements - 1;
			float percentage;
			
			// Calculate the midpoints
			Vector3 start = midPoints[0];
			Vector3 end = midPoints[lastElementIndex];

			for (int nMidPointIndex = 1; nMidPointIndex < lastElementIndex; nMidPointIndex++)
			{
				percentage = (float)nMidPointIndex / (float)(intervals);

				// The normalized direction times the scaled length equals (end - start) *
				// percentage; when the end points coincide the normalized vector is zero, so every
				// point collapses onto start.
				midPoints[nMidPointIndex] = (end - start).normalized * ((end - start).magnitude * percentage);
				midPoints[nMidPointIndex] += start;
			}

			return true;
		}

		/// <summary>
		/// Debug helper that logs one line of vertices per grid row.
		/// </summary>
		void PrintVerts()
		{
			string verts;
			for (int nVertical = 0; nVertical < this._numVerticalVerts; nVertical++)
			{
				verts = "";
				for (int nHorizontal = 0; nHorizontal < this._numHorizontalVerts; nHorizontal++)
				{
					verts += "{" + this._verts[nVertical, nHorizontal] + "},";
				}
				
				Debug.Log(verts);
			}
		}

		public void RegisterForPageSectionClicked(PageSection pageSection)
		{
			
		}
	}
}
