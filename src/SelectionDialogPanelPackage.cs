/// <summary>
/// The buy dialog's contents: localization keys, a CEP cost and a mode.
/// </summary>
public class SelectionDialogPanelPackage
{
	public int cepAmount;
	public string description;
	public string title;
	public SelectionDialogPanelMode panelMode;
}
