using UnityEngine;

/// The menu's header: the logo and the two-word screen title.
public class HeaderController : MonoBehaviour
{
	public GameObject logo;
	public GameObject header;
	public UILocalize[] titleLabels;

	public void fadeLogo(bool fadeIn)
	{
		TweenAlpha.Begin(logo, 0.5f, fadeIn ? 1f : 0f);
	}

	/// Shows the title keys, one a label, in the current language.
	public void updateText(string[] titleKeys)
	{
		for (int i = 0; i < titleLabels.Length && i < titleKeys.Length; i++)
		{
			titleLabels[i].key = titleKeys[i];
			titleLabels[i].Localize();
		}
	}

	public void ShowHeader() { header.SetActive(true); }

	public void HideHeader() { header.SetActive(false); }
}
