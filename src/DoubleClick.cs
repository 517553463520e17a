/*
 * Reports whether this call follows the previous one within doubleClickSpeed seconds, and records
 * this call's time.
 */
using UnityEngine;

public struct DoubleClick 
{ 
	public float doubleClickSpeed;
	private float lastClickTime; 

	public bool IsDoubleClick() 
	{ 
		bool bIsDoubleClick = Time.time - lastClickTime < doubleClickSpeed; 
		lastClickTime = Time.time;
		return bIsDoubleClick; 
	} 
}
