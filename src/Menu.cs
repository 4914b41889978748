using UnityEngine;

/// <summary>
/// A screen that MenuManager shows and hides. MenuManager calls OnMenuOpen, OnMenuShow and
/// OnMenuOpened, in that order, when the menu becomes current, and OnMenuClosed when it stops
/// being current.
/// </summary>
public class Menu : MonoBehaviour
{
	// The screen the player is on while this menu is current (GameEngine.location); none if empty.
	public string location;
	public bool dontShowNewsFeed;

	public virtual void Awake()
	{
	}

	public virtual void Update()
	{
	}

	public virtual void OnMenuOpen()
	{
	}

	public virtual void OnMenuShow()
	{
	}

	public virtual void OnMenuOpened()
	{
	}

	public virtual void OnMenuClosed()
	{
	}
}
