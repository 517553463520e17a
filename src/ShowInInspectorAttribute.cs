/// <summary>
/// Modifies the way the Inspector displays a data type. 
/// </summary>
public sealed class ShowInInspectorAttribute : UnityEngine.PropertyAttribute
{
}
