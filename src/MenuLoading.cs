/// <summary>
/// Runs a loading screen as a small state machine that Update advances once per frame. Awake finds
/// the MenuManager and enters Initializing, and Update then asks the manager to show this menu.
/// OnMenuOpen moves straight to Welcome through StateDownloadOBB, so the next Update starts the
/// patch download. DownloadPatch waits until the Patch singleton stops downloading or five seconds
/// pass, then loads the menu scene through LoadGame. LoadOBBFileFromCache separately polls for the
/// expansion file path and loads that file.
/// </summary>
public class MenuLoading : Menu
{
	private MenuManager menuManager;
	public UnityEngine.UI.Text labelText;
	public bool loading;
	public bool downloadStarted;
	public float stateTime;
	public string expansionPath;
	public string obbPath;
	public string androidExpPath;
	public string androidMainPath;
	public bool downloadedOBBFile;
	/// <summary>
	/// Picks the branch Update runs; every State method resets stateTime so each timeout counts
	/// from entering that state.
	/// </summary>
	private MenuLoading.State state;
	private enum State
	{
		Initializing,
		Welcome,
		DownloadPatch,
		DownloadOBB
	}
	private void StateInitializing()
	{
		UnityEngine.Debug.Log("StateInitializing");
		this.stateTime = 0f;
		this.state = MenuLoading.State.Initializing;
		this.labelText.text = "初始化...";
	}
	private void StateWelcome()
	{
		this.stateTime = 0f;
		this.state = MenuLoading.State.Welcome;
	}
	private void StateDownloadOBB()
	{
		// There is no separate OBB step: this lands in Welcome, and the next Update starts the
		// patch download.
		this.StateWelcome();
	}
	private void StateDownloadPatch()
	{
		UnityEngine.Debug.Log("StateDownloadPatch");
		this.stateTime = 0f;
		this.state = MenuLoading.State.DownloadPatch;
		this.labelText.text = "下载更新...";
		GameEngineSingleton<Patch>.Initialize();
	}
	public override void Awake()
	{
		base.Awake();
		this.dontShowNewsFeed = true;
		this.menuManager = UnityEngine.GameObject.Find("MenuManager").GetComponent<MenuManager>();
		base.gameObject.SetActive(true);
		this.StateInitializing();
	}
	public override void OnMenuOpen()
	{
		base.OnMenuOpen();
		this.StateDownloadOBB();
	}
	public override void OnMenuOpened()
	{
		base.OnMenuOpened();
	}
	private void LoadGame()
	{
		// Stops a second scene load when the timeout and the end of the download both fire in the
		// same frame.
		if (this.loading) return;
		this.loading = true;
		UnityEngine.Application.LoadLevel("Menu");
	}
	private System.Collections.IEnumerator LoadOBBFileFromCache()
	{
		do
		{
			// Checks every half second until a path is found, and keeps looping if none ever is.
			yield return new UnityEngine.WaitForSeconds(0.5f);
			this.androidMainPath = GooglePlayDownloader.GetMainOBBPath(this.androidExpPath);
		}
		while (this.androidMainPath == null);
		string uri = "file://" + this.androidMainPath;
		UnityEngine.WWW www = UnityEngine.WWW.LoadFromCacheOrDownload(uri, 0);
		yield return www;
		
		if (www.error != null)
		{
			UnityEngine.Debug.Log("Failed to load downloaded OBB File " + www.error);
		}
		else
		{
			UnityEngine.Application.LoadLevel("Loading");
		}
		yield break;
	}
	public override void Update()
	{
		this.stateTime += UnityEngine.Time.deltaTime;
		if (this.state == MenuLoading.State.Initializing)
		{
			// Repeats every frame while the state stays Initializing.
			this.menuManager.ShowMenu(this, false);
		}
		if (this.state == MenuLoading.State.Welcome)
		{
			this.StateDownloadPatch();
		}
		if (this.state == MenuLoading.State.DownloadPatch)
		{
			// Timed from entering DownloadPatch, about 300 frames at 60 fps. LoadGame loads the
			// menu scene once, whichever comes first.
			if (this.stateTime > 5f)
			{
				UnityEngine.Debug.Log("MenuLoading: Download Patch timed out");
				this.LoadGame();
			}
			// Instance relies on the Initialize call in StateDownloadPatch having run first.
			if (!GameEngineSingleton<Patch>.Instance.isDownloading)
			{
				if (GameEngineSingleton<Patch>.Instance.hasDownloaded)
				{
					UnityEngine.Debug.Log("MenuLoading: Patch downloaded");
				}
				else
				{
					UnityEngine.Debug.Log("MenuLoading: Patch failed to download");
				}
				this.LoadGame();
			}
		}
	}
}
