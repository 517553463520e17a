/// <summary>
/// Shows a header, then each entry of the GUI view stack under the view controller, one ToString
/// per line.
/// </summary>
public class GuiViewDebugControl : fenlarix.rip.DebugControl
{
	protected override void UpdateDebugInfo()
	{
		debugText = "// Gui View\n";
		var controller = fenlarix.rip.ui.GuiViewController.Instance.gameObject;
		var stack = controller.GetComponentInChildren<fenlarix.rip.ui.GuiViewStack>(true);
		if (stack == null)
		{
			return;
		}
		foreach(var item in stack.Stack)
		{
			debugText += item.ToString() + "\n";
		}
	}
}
