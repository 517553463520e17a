namespace fenlarix.rip {
	/// <summary>
	/// What a FadeTrigger does with the screen: fade out, fade in, both, or snap to blank and back.
	/// </summary>
	public enum FadeStyle {
		FadeOut,
		FadeIn,
		FadeOutAndIn,
		SnapToBlank
	}
}
