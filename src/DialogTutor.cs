using UnityEngine.UI;

/// <summary>
/// The coach's hint in the tutorial: a dialog with a header above its title.
/// </summary>
public class DialogTutor : Dialog
{
	public Text labelHeader;
}
