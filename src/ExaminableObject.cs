/*
 * Exposes an inspector-assigned Transform as this object's focal point.
 */
using UnityEngine;
public sealed class ExaminableObject : MonoBehaviour {
    [SerializeField]
	private Transform _focalPoint;


    public Transform FocalPoint { get { return _focalPoint; } }
}
