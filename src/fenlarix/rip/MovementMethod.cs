namespace fenlarix.rip
{
	/// <summary>
	/// How a CharacterMovement turns input into motion: circling a target, tank controls, moving
	/// relative to the camera, or routing to a clicked or given destination.
	/// </summary>
	public enum MovementMethod
	{
		RotateAroundTarget,
		Tanking,
		MoveRelativeToCamera,
		RouteTo
	}
}
