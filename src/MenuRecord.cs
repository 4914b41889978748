using UnityEngine;

/// <summary>
/// The replay viewer: while it plays back, each frame shows the next frame that Game's recorder
/// holds, starting again from the first after the last.
/// </summary>
public class MenuRecord : Menu
{
	Game game;
	bool playback;
	int frame;

	/// <summary>
	/// Called by the HUD before the menu is shown, so "Game" is looked up here.
	/// </summary>
	public void OnPlayback(bool playbackMode)
	{
		game = GameObject.Find("Game").GetComponent<Game>();
		game.OnPlayback(playbackMode);
		if (playbackMode)
		{
			// The match stands still under the replay; the HUD unpauses when it ends it.
			Game.SetPause(true);
		}
		playback = playbackMode;
		frame = 0;
	}

	public override void Update()
	{
		base.Update();
		if (!playback)
			return;

		Game.recorder.ShowFrame(frame);
		frame++;
		if (frame >= Game.recorder.RecordSize())
			frame = 0;
	}
}
