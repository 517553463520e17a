namespace fenlarix.rip
{
	/// <summary>
	/// Where the reticule of a CombatPromptActiveReload stopped: not yet, on no bar, the dodge bar or the strike bar.
	/// </summary>
	public enum eActiveReloadCombatPromptState
	{
		Unresolved,
		MissSelected,
		DodgeSelected,
		StrikeSelected
	}
}
