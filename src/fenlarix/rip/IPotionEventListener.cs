namespace fenlarix.rip
{
    /// <summary>
    /// Receives the potion panel's button presses and hovers once registered with PotionEventManager.
    /// </summary>
    public interface IPotionEventListener
    {
        void OnButtonPressed(PotionButtonId buttonId);
        void OnButtonMouseOver(PotionButtonId buttonId);
        void OnButtonMouseOut(PotionButtonId buttonId);
    }
}
