namespace fenlarix.rip.ui
{
    /// <summary>
    /// Animation settings a picker controller hands to each of its items. A marker: each IPickerItem
    /// casts it to the settings type it knows.
    /// </summary>
    public interface IPickerItemData
    {
    }
}
