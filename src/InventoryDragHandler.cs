/*
 * Turns pointer drags into rotation of an inventory object. The first drag movement that passes a
 * threshold locks the drag onto one axis. After that, horizontal drags spin the target about its
 * own Y axis and vertical drags spin the parent about world Z. The target and parent transforms
 * must be supplied through Initialise or the setters before any drag arrives, and OnEndDrag clears
 * the axis lock so each new drag picks its axis again.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public sealed class InventoryDragHandler : MonoBehaviour, IDragHandler, IEndDragHandler
{
    private enum DragMode
    {
        Idle,
        RotateAboutY,
        RotateAboutZ,
    }

    private Transform           _targetObjectTransform;
    private Transform           _parentObjectTransform;
    [SerializeField] private float              _minDragThreshold;
    /// <summary>
    /// Axis lock for the current drag; it stays Idle until one component of a frame's delta exceeds
    /// _minDragThreshold.
    /// </summary>
    private DragMode            _dragMode;

    public Transform TargetObjectTransform
    {
        set
        {
            _targetObjectTransform = value;
        }
    }
    public Transform ParentObjectTransform
    {
        set
        {
            _parentObjectTransform = value;
        }
    }

    public void Initialise(GameObject targetObject, GameObject parentObject)
    {
        _targetObjectTransform = targetObject.transform;
        _parentObjectTransform = parentObject.transform;
    }

    #region IDragHandler implementation

    public void OnDrag(PointerEventData eventData)
    {            
        if(eventData.dragging)
        {
            Vector2 deltaDrag = eventData.delta;
            
            if(_dragMode == DragMode.Idle)
            {
                if(Mathf.Abs(deltaDrag.x) > _minDragThreshold ||
                    Mathf.Abs(deltaDrag.y) > _minDragThreshold)
                {
                    // The larger component wins and a tie goes to RotateAboutZ; e.g. delta (5, 2)
                    // with threshold 3 picks RotateAboutY, and execution falls through so that
                    // same 5 already rotates the target this frame.
                    _dragMode = (Mathf.Abs(deltaDrag.x) > Mathf.Abs(deltaDrag.y)) ? DragMode.RotateAboutY : DragMode.RotateAboutZ;
                }
            }
            else if(_dragMode == DragMode.RotateAboutY)
            {
                // Once locked, frames whose movement on the locked axis is under the threshold are
                // dropped rather than accumulated.
                if(Mathf.Abs(deltaDrag.x) < _minDragThreshold)
                {
                    return;
                }
            }
            else if(_dragMode == DragMode.RotateAboutZ)
            {
                if(Mathf.Abs(deltaDrag.y) < _minDragThreshold)
                {
                    return;
                }
            }

            if(_dragMode == DragMode.RotateAboutZ)
            {
                _parentObjectTransform.Rotate(new Vector3(0, 0, deltaDrag.y), Space.World);
            }
            else if(_dragMode == DragMode.RotateAboutY)
            {
                // Rotate without a Space argument turns about the target's local Y, unlike the
                // world-space Z turn of the parent above.
                _targetObjectTransform.Rotate(new Vector3(0, deltaDrag.x, 0));
            }
        }
    }
    #endregion

    #region IEndDragHandler implementation
    public void OnEndDrag(PointerEventData eventData)
    {
        _dragMode = DragMode.Idle;
    }
    #endregion
}
