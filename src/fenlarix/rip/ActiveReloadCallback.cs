namespace fenlarix.rip
{
	/// <summary>
	/// Called by a CombatPromptActiveReload when it resolves.
	/// </summary>
	public delegate void ActiveReloadCallback(eActiveReloadCombatPromptState state);
}
