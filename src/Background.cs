using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The menu scene's backdrops: the main menu's own and the one behind the other menus.
/// </summary>
public class Background : MonoBehaviour
{
	public Image backgroundMain;
	public Image background;
}
