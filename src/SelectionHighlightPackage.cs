/*
 * Tells HUDManager whether to show the selection marker, and where.
 */
using UnityEngine;

public class SelectionHighlightPackage
{
	public bool showHighlight;
	public Vector3 position;
}
