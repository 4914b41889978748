using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A message with one or two buttons. Callers show a copy of a dialog prefab with
/// MenuManager.PushMenu; a button closes the copy and then calls its delegate.
/// </summary>
public class Dialog : Menu
{
	public Text labelTitle;
	public Text labelText;
	public Text labelButtonLeft;
	public Text labelButtonRight;
	public GameObject panelButtonLeft;
	public GameObject panelButtonRight;
	// The button a confirm press presses; the left one when not set.
	public GameObject initialSelectedGameObject;

	public delegate void onLeftButtonDelegate();
	public delegate void onRightButtonDelegate();
	public onLeftButtonDelegate onLeftButton;
	public onRightButtonDelegate onRightButton;

	MenuManager menuManager;

	public override void Awake()
	{
		base.Awake();
		menuManager = GameObject.Find("MenuManager").GetComponent<MenuManager>();
	}

	public override void Update()
	{
		base.Update();
		if (GameEngineSingleton<GameEngineInput>.Instance.GetButtonDown("Submit"))
		{
			GameObject selected = initialSelectedGameObject != null ? initialSelectedGameObject : panelButtonLeft;
			selected.GetComponent<Button>().onClick.Invoke();
		}
	}

	public void OnLeftButtonClicked()
	{
		Close();
		if (onLeftButton != null)
			onLeftButton();
	}

	public void OnRightButtonClicked()
	{
		Close();
		if (onRightButton != null)
			onRightButton();
	}

	void Close()
	{
		menuManager.PopMenu();
		Destroy(gameObject);
	}
}
