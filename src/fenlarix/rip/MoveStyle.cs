namespace fenlarix.rip {
	/// <summary>
	/// How a Lerper moves to its target: straight over a set time, or along a Bézier curve.
	/// </summary>
	public enum MoveStyle
	{
		OverTime,
		BezierLerp
	}
}
