namespace fenlarix.rip
{
    /// <summary>
    /// The kind of animator parameter an AnimatorInitialiseData sets.
    /// </summary>
    public enum eAnimatorParameterType
    {
        Float,
        Int,
        Bool,
        Trigger
    }
}
