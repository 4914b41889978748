using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps the current menu of a scene (the object "MenuManager"). Menus that are not shown are
/// inactive objects; showing one activates it.
/// </summary>
public class MenuManager : MonoBehaviour
{
	public Menu firstMenu;
	public Dialog prefabDialogVersionWarning;

	Menu currentMenu;
	// The menus under the pushed dialogs, the nearest last; null where no menu was current.
	Stack<Menu> menusUnder = new Stack<Menu>();

	public Menu CurrentMenu
	{
		get { return currentMenu; }
	}

	void Start()
	{
		if (firstMenu != null)
		{
			ShowMenu(firstMenu);
		}
	}

	/// <summary>
	/// Closes the current menu (hidden unless keepPrevious) and makes menu current; null leaves
	/// no menu. Any pushed dialogs are given up with the menu they were over.
	/// </summary>
	public void ShowMenu(Menu menu, bool keepPrevious = false)
	{
		if (menu == currentMenu)
			return;

		menusUnder.Clear();
		Menu previous = currentMenu;
		currentMenu = menu;
		if (previous != null)
		{
			previous.OnMenuClosed();
			if (!keepPrevious)
				previous.gameObject.SetActive(false);
		}

		if (menu != null)
			OpenMenu(menu);
	}

	/// <summary>
	/// Opens menu over the current one, which stays as it is until PopMenu closes menu again.
	/// </summary>
	public void PushMenu(Menu menu)
	{
		menusUnder.Push(currentMenu);
		currentMenu = menu;
		OpenMenu(menu);
	}

	/// <summary>
	/// Closes the pushed menu that is current; the menu under it is current again.
	/// </summary>
	public void PopMenu()
	{
		Menu menu = currentMenu;
		currentMenu = menusUnder.Count > 0 ? menusUnder.Pop() : null;
		menu.OnMenuClosed();
		menu.gameObject.SetActive(false);
	}

	/// <summary>
	/// Closes the menus and starts the match; menu is the one the game is started from.
	/// </summary>
	public void StartGame(Menu menu)
	{
		ShowMenu(null);
		Application.LoadLevel("Game");
	}

	void OpenMenu(Menu menu)
	{
		menu.gameObject.SetActive(true);
		if (!string.IsNullOrEmpty(menu.location))
			GameEngineSingleton<GameEngine>.Instance.location = menu.location;
		menu.OnMenuOpen();
		menu.OnMenuShow();
		menu.OnMenuOpened();
	}
}
