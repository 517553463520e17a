/*
 * Shows a 3D model of one inventory item at a time and lets the player spin, tilt and zoom it with
 * the mouse. AddInventoryItem instantiates each item's prefab under a new pivot parented to the
 * attach point and records that pivot with the item's text in _inventoryData_LUT.
 * SetInventoryObject makes one pivot the target, reports the text through OnItemChangedCallback,
 * and activates the pivot only while the viewer is visible and the item is unlocked. Update turns
 * the scroll wheel into camera field-of-view changes, starting and stopping Wwise zoom sounds to
 * match, and turns left-mouse drags into rotation of the target. Items must be added before Show
 * or SetInventoryObject can display them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace fenlarix.rip.ui
{
  public sealed class InventoryObjectViewer : MonoBehaviour, IExamineObjectViewer
  {
    /// <summary>
    /// Receives the item with its title and description, or with the locked-item text key and an
    /// empty description when the item is locked.
    /// </summary>
    public delegate void OnItemChanged(InventoryObjectSO item, string title, string description);

    [SerializeField] private GameObject _cameraRootGO;
    
    [SerializeField]
    [Tooltip("Adjusts rotation speed")]
    private float _rotationSensitivity = 1.0f;

    [SerializeField] [Tooltip("Adjusts pitch speed")]
    private float _pitchSensitivity = 1.0f;

    [SerializeField] [Tooltip("Adjusts zoom speed")]
    private float _zoomSensitivity = 1.0f;

    [SerializeField] [Tooltip("Don't zoom for smasll input values")]
    private float _zoomZeroThreshold = 0.1f;

    [SerializeField] [Tooltip("Don't rotate for small input values")]
    private float _rotateZeroThreshold = 0.1f;

    /// <summary>
    /// Lower bound for _currentPitch in UpdatePositionTurntable; _maxPitch is the upper bound.
    /// </summary>
    [SerializeField]
    private float _minPitch;
    
    [SerializeField] private float _maxPitch = 90.0f;
    
    /// <summary>
    /// Zoom is the camera's field of view in degrees, and a narrower view looks closer, so clamps
    /// are written as Clamp(value, _maxZoom, _minZoom), with _maxZoom as the lower bound.
    /// </summary>
    [SerializeField]
    [Tooltip("Larger values equate to decreased zoom")]
    private float _minZoom;

    [SerializeField] 
    [Tooltip("Smaller values equate to increased zoom")]
    private float _maxZoom;

    /// <summary>
    /// Applied by Show after clamping. With bounds 15 and 60 the default 20 is kept; with bounds 30
    /// and 60 the view opens at 30.
    /// </summary>
    [SerializeField] 
    [Tooltip("Smaller values equate to increased zoom")]
    private float _initialZoom = 20.0f;
    
    private Camera _camera;
    private Transform _cameraTransform;
    /// <summary>
    /// Accumulated tilt (mouse delta times _pitchSensitivity), held between _minPitch and
    /// _maxPitch.
    /// </summary>
    private float _currentPitch;
    private InventoryObjectSO _selectedInventoryItem;

    /// <summary>
    /// Pivot of the selected item; input rotates this pivot rather than the model, so the model
    /// turns about its focal point.
    /// </summary>
    [Tooltip("Ideally a centre point of an object")]
    private Transform _targetTransform;

    [SerializeField] [Tooltip("The attach point for the 3d object")]
    private Transform _3dObjectAttachPoint;

    [SerializeField] [Tooltip("For debugging only")]
    private bool rotateEnabled;
    
    [SerializeField] [Tooltip("For debugging only")]
    private bool tiltEnabled;

    [SerializeField] [Tooltip("For debugging only")]
    private GameObject examineObject3dPrefab;


    /// <summary>
    /// Maps each added item to its pivot and text. DestroyAllInventoryObjects destroys the pivots
    /// through this map.
    /// </summary>
    private readonly Dictionary<InventoryObjectSO, InventoryObjectData>
      _inventoryData_LUT = new Dictionary<InventoryObjectSO, InventoryObjectData>();

    private Transform _objectTransform;
    private bool isInitialised;
    private bool isVisible;
    /// <summary>
    /// Mouse position at the last drag step; it is set on button press so the first drag frame
    /// measures from the press point.
    /// </summary>
    private Vector3 _prevMousePos;

    public event OnItemChanged OnItemChangedCallback;

    [SerializeField] private bool bDebugEnabled;
    [SerializeField] private bool bLockX;
    [SerializeField] private bool bLockY;

    /// <summary>
    /// Playing IDs returned by PostEvent for the zoom sounds; zero means no sound is tracked, and
    /// each handle is reset to zero when its sound is stopped.
    /// </summary>
    uint zoomInAudioHandle;
    uint zoomOutAudioHandle;

    public void Awake()
    {
      if (false == isInitialised)
      {
        this.Initialise();
      }
    }

    public void Initialise()
    {
      if (this.isInitialised == true)
      {
        return;
      }

      // Clears the lookup and any models it holds; when called from Awake the lookup is still
      // empty.
      DestroyAllInventoryObjects();
      
      this.isInitialised = true;
    }

    /// <summary>
    /// The field of view is reset to the clamped initial zoom on every show.
    /// </summary>
    public void Show()
    {
      Show(true);
      if (_camera)
      {
        _camera.fieldOfView = Mathf.Clamp(_initialZoom, _maxZoom, _minZoom);
      }
    }

    public void Hide()
    {
      Show(false);
    }

    private void Show(bool bShow)
    {
      this.isVisible = bShow;

      if(_cameraRootGO)
      {
        _cameraRootGO.SetActive(bShow);
      }

      if (this._targetTransform != null)
      {
        // The pivot is active only when shown, an item is selected, and that item is unlocked.
        this._targetTransform.gameObject.SetActive(bShow && this._selectedInventoryItem && _selectedInventoryItem.Unlocked);
      }

      if (bShow == true)
      {
        if (this._selectedInventoryItem == null)
        {
          // With nothing selected, the first entry in the dictionary's enumeration is chosen;
          // First throws if no item has been added.
          this._selectedInventoryItem = this._inventoryData_LUT.First().Key;
        }

        // Runs even for the item already selected, so its pivot is reactivated and listeners
        // receive the text again.
        this.SetInventoryObject(this._selectedInventoryItem);
      }
    }

    public void SetInventoryObject(InventoryObjectSO item)
    {
      if (item == null)
      {
        return;
      }

      if (this._inventoryData_LUT.ContainsKey(item) == false)
      {
        Debug.Log("Item must be added using AddInventoryItem() before it can be set.");
        return;
      }

      InventoryObjectData inventoryObjectData = _inventoryData_LUT[item];

      if (inventoryObjectData == null)
      {
        Debug.Log("Inventory item data is null!");
        return;
      }

      this._selectedInventoryItem = item;

      // The old pivot is switched off before the field moves to the new one, so switching items
      // never leaves two pivots active.
      if (this._targetTransform != null)
      {
        this._targetTransform.gameObject.SetActive(false);
      }

      this._targetTransform = inventoryObjectData.Transform;

      // Locked items report a text key instead of their title and an empty description, so
      // listeners never receive the real text of a locked item.
      string title = item.Unlocked ? inventoryObjectData.Title : "InGame/Inventory/ITEM_LOCKED";
      string description = item.Unlocked ? inventoryObjectData.Description : string.Empty;
      this.OnItemChangedCallback?.Invoke(item, title, description);

      // While hidden, the selection still changes but the pivot stays inactive until Show(true).
      this._targetTransform.gameObject.SetActive(this.isVisible && item.Unlocked);
    }

    private void Update()
    {
      // Input is ignored until a pivot and the camera are known; the camera is found only in
      // AddInventoryItem. It is also ignored while the camera root is off.
      if (this._targetTransform == null)
      {
        return;
      }

      if (this._cameraTransform == null)
      {
        return;
      }
      
      if (_cameraRootGO.activeSelf == false)
      {
        return;
      }

      Vector2 fv2Mouse = Input.mouseScrollDelta;
      float f = fv2Mouse.y;
      // Scroll deltas within _zoomZeroThreshold count as no scroll: with 0.1, a delta of 0.05
      // stops any zoom sound, and a delta of 1.0 zooms.
      if (Mathf.Abs(f) > this._zoomZeroThreshold)
      {
        this.UpdateZoom(f);
      }
      else
      {
        // When scrolling stops, a playing zoom sound is stopped both by its ID and by its stop
        // event, and the handle is cleared so this runs only once.
        if (zoomOutAudioHandle != 0)
        {
          AkSoundEngine.StopPlayingID(zoomOutAudioHandle);
          zoomOutAudioHandle = 0;
          AkSoundEngine.PostEvent(AkEventId.STOP_OBJECT_VIEWER_ZOOM_OUT, this.gameObject);
        }
        if (zoomInAudioHandle != 0)
        {
          AkSoundEngine.StopPlayingID(zoomInAudioHandle);
          zoomInAudioHandle = 0;
          AkSoundEngine.PostEvent(AkEventId.STOP_OBJECT_VIEWER_ZOOM_IN, this.gameObject);
        }
      }

      // Release clears the stored position and press records it; only frames with the button held
      // after a press rotate, so the press frame cannot jump from a stale position.
      if (Input.GetMouseButtonUp(0))
      {
        this._prevMousePos = Vector3.zero;
      }
      else if (Input.GetMouseButtonDown(0))
      {
        this._prevMousePos = Input.mousePosition;
      }
      else if (Input.GetMouseButton(0))
      {
        this.UpdatePositionTurntable(Input.mousePosition);
      }
    }

    public void DestroyAllInventoryObjects()
    {
      if (this._inventoryData_LUT == null)
      {
        return;
      }

      foreach (KeyValuePair<InventoryObjectSO, InventoryObjectData> keyValuePair in this._inventoryData_LUT)
      {
        // Destroying a pivot also destroys the model parented under it.
        Destroy(keyValuePair.Value.Transform.gameObject);
      }

      this._inventoryData_LUT.Clear();
    }

    private void OnDestroy()
    {
      DestroyAllInventoryObjects();
    }

    /// <summary>
    /// Adding an item already in the lookup returns it without building a second model; an item
    /// that tests false returns null.
    /// </summary>
    public InventoryObjectSO AddInventoryItem(InventoryObjectSO item)
    {
      if (item == false)
      {
        return null;
      }

      if (this._inventoryData_LUT.ContainsKey(item))
      {
        return item;
      }

      GameObject newInventoryItemGO = Instantiate(item.ObjectPrefab);

      ExaminableObject examinableObject = newInventoryItemGO.GetComponentInChildren<ExaminableObject>();
      if (false == examinableObject)
      {
        Debug.LogErrorFormat("Error addiing inventory item {0} missing ExaminableObject component", newInventoryItemGO.name);
      }
      GameObject gameObjectTargetTM = new GameObject("InventoryObjectViewer_TargetTM");

      // The selected pivot field points at the new pivot while it is built and is restored at the
      // end, where the new pivot is deactivated, so callers should call SetInventoryObject to pick
      // what is shown.
      Transform previousTargetTransform = _targetTransform;
      _targetTransform = gameObjectTargetTM.transform;

      this._targetTransform.parent = _3dObjectAttachPoint.transform;
      this._targetTransform.localPosition =  Vector3.zero;
      this._targetTransform.localScale = Vector3.one;

      _objectTransform = newInventoryItemGO.transform;
      // The prefab's own local rotation moves onto the pivot and the model is zeroed under it, so
      // the starting orientation is kept while later rotation acts on the pivot.
      this._targetTransform.localRotation = _objectTransform.localRotation;
      _objectTransform.parent = this._targetTransform;
      // For a prefab rooted at the origin with unit scale, a focal point at (0, 0.5, 0) puts the
      // model at (0, -0.5, 0), which places the focal point on the pivot.
      _objectTransform.localPosition = _objectTransform.localPosition - examinableObject.FocalPoint.localPosition;
      _objectTransform.localRotation = Quaternion.identity;

      // The camera is looked up including inactive children, and is known only after at least one
      // item has been added.
      this._camera = GetComponentInChildren<Camera>(true);
      this._cameraTransform = _camera.transform;

      InventoryObjectData itemData =
        new InventoryObjectData(item.TitleText, item.DescriptionText, this._targetTransform);

      this._inventoryData_LUT.Add(item, itemData);

      this._targetTransform.gameObject.SetActive(false);
      this._targetTransform = previousTargetTransform;

      return item;
    }

    private void UpdatePositionSpherical(Vector3 fv3Pos)
    {
      Vector3 fv3CurrentMousePos = fv3Pos;
      Vector3 fv3MouseOffset = fv3CurrentMousePos - _prevMousePos;

      if(false == rotateEnabled)
      {
        this._prevMousePos = fv3CurrentMousePos;
        return;
      }

      // Check threshold
      if (Mathf.Abs(fv3MouseOffset.x) < this._minPitch)
      {
        fv3MouseOffset.x = 0;
      }

      if (Mathf.Abs(fv3MouseOffset.y) < this._minPitch)
      {
        fv3MouseOffset.y = 0;
      }

      if (fv3MouseOffset.x == 0 &&
          fv3MouseOffset.y == 0)
      {
        this._prevMousePos = fv3CurrentMousePos;
        return;
      }

      if (bDebugEnabled)
      {
        Debug.Log("Mouse offset: " + fv3MouseOffset.x + "," + fv3MouseOffset.y);
        Debug.Log("Screen: " + Screen.width + "," + Screen.height);
      }

      float lockX = bLockX ? 0 : fv3MouseOffset.x;
      float lockY = bLockY ? 0 : fv3MouseOffset.y;

      lockX *= 960f / Screen.width;
      lockY *= 540f / Screen.height;
      this._targetTransform.Rotate(new Vector3(lockY,  -lockX, 0) *
                                   this._rotationSensitivity * Time.unscaledDeltaTime);

      this._prevMousePos = fv3CurrentMousePos;
    }

    private void UpdatePositionTurntable(Vector3 fv3Pos)
    {
      Vector3 fv3CurrentMousePos = fv3Pos;
      Vector3 fv3MouseOffset = fv3CurrentMousePos - _prevMousePos;
      
      if (rotateEnabled)
      {
        // Yaw turns the pivot about the camera's up axis by horizontal movement scaled to a
        // 960-pixel-wide reference: on a 1920-wide screen, a 100-pixel drag at sensitivity 1 turns
        // it -50 degrees.
        this._targetTransform.RotateAround(this._targetTransform.position,
          this._cameraTransform.up, -fv3MouseOffset.x * (960f / Screen.width) * this._rotationSensitivity);
      }

      float fDeltaPitch = fv3MouseOffset.y * this._pitchSensitivity;
      float fPrevPitch = this._currentPitch;
      // The pitch accumulates, and an overshoot shrinks this frame's delta to what remains: at 80
      // with _maxPitch 90 and a delta of 25, the delta becomes 10 and the pitch 90.
      this._currentPitch += fDeltaPitch;
      if (this._currentPitch < this._minPitch)
      {
        fDeltaPitch = this._minPitch - fPrevPitch;
        this._currentPitch = fPrevPitch + fDeltaPitch;
      }
      else if(this._currentPitch > this._maxPitch)
      {
        fDeltaPitch = this._maxPitch - fPrevPitch;
        this._currentPitch = fPrevPitch + fDeltaPitch;
      }
      
      // Tilt applies the clamped delta about the pivot's own right axis, scaled to a
      // 540-pixel-high reference; _currentPitch is updated even when tilt is off.
      if(tiltEnabled)
      {
        this._targetTransform.RotateAround(this._targetTransform.position, this._targetTransform.right,
        -fDeltaPitch * (540f / Screen.height));
      }
      
      this._prevMousePos = fv3CurrentMousePos;
    }

    private void UpdateZoom(float fZoom)
    {
      float fPreviousFov = _camera.fieldOfView;
      float fCurrentFov = _camera.fieldOfView;
      // A positive scroll narrows the view: FOV 40, delta 1 and sensitivity 5 give 35 before
      // clamping.
      fCurrentFov -= fZoom * this._zoomSensitivity;
      fCurrentFov = Mathf.Clamp(fCurrentFov, this._maxZoom, this._minZoom);
      _camera.fieldOfView = fCurrentFov;

      // A change of more than 0.01 degrees picks a sound: narrowing stops zoom-out and plays
      // zoom-in, and widening does the reverse. A scroll held at a clamp bound changes nothing and
      // plays nothing.
      if(fPreviousFov - _camera.fieldOfView > 0.01f)
      {
        if(zoomOutAudioHandle != 0)
        {
          AkSoundEngine.StopPlayingID(zoomOutAudioHandle);
          zoomOutAudioHandle = 0;
          AkSoundEngine.PostEvent(AkEventId.STOP_OBJECT_VIEWER_ZOOM_OUT, this.gameObject);
        }
        zoomInAudioHandle = AkSoundEngine.PostEvent(AkEventId.PLAY_OBJECT_VIEWER_ZOOM_IN, this.gameObject);
      }
      else if(fPreviousFov - _camera.fieldOfView < -0.01f)
      {
        if(zoomInAudioHandle != 0)
        {
          AkSoundEngine.StopPlayingID(zoomInAudioHandle);
          zoomInAudioHandle = 0;
          AkSoundEngine.PostEvent(AkEventId.STOP_OBJECT_VIEWER_ZOOM_IN, this.gameObject);
        }
        zoomOutAudioHandle = AkSoundEngine.PostEvent(AkEventId.PLAY_OBJECT_VIEWER_ZOOM_OUT, this.gameObject);
      }
    }
  }
}
