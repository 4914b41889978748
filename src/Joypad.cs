/*
 * Keeps five JoypadData slots: 0–3 for human players and 4 for the AI (indexPlayer -1). The
 * properties and most Button* methods act on the slot chosen by currentJoypad. Update polls slot
 * 0, the other human slots below PlayerProfile.players, and the AI slot every frame. showControls
 * follows a stored setting unless a demo or replay is running.
 */
using UnityEngine;

public class Joypad : MonoBehaviour
{
    public const int PUSH_START = 1;
    public const int PUSH_END = -1;

    public Canvas canvas;
    public GameObject joyBack;
    public GameObject joyFront;
    public GameObject button1go;
    public GameObject button2go;
    public bool showControls;
    public bool ignoreInput;
    /// <summary>
    /// Index into data, which must stay within 0–4; every property and single-slot method reads it.
    /// </summary>
    public int currentJoypad;
    public JoypadData[] data = new JoypadData[5];

    public int button1
    {
        get { return data[currentJoypad].button1; }
        set { data[currentJoypad].button1 = value; }
    }

    public int button2
    {
        get { return data[currentJoypad].button2; }
        set { data[currentJoypad].button2 = value; }
    }

    public Vector2 joy
    {
        get { return data[currentJoypad].joy; }
        set { data[currentJoypad].joy = value; }
    }

    public float buttonPressTime
    {
        get { return data[currentJoypad].buttonPressTime; }
        set { data[currentJoypad].buttonPressTime = value; }
    }

    public void UpdateControls()
    {
        // On-screen controls are hidden in demo and replay; otherwise the stored "ShowControls"
        // flag is used, defaulting to whether the device has touch.
        if (PlayerProfile.Instance.demo || Game.playbackModeActive)
            showControls = false;
        else
            showControls = GameEngineSingleton<GameEngineStorage>.Instance.plist.getBool("ShowControls", GameEngineSingleton<GameEngineInput>.Instance.hasTouch);
    }

    void Awake()
    {
        PlayerProfile pp = PlayerProfile.Instance;
        // Only slot 0 gets joypadVisuals, so only the first player drives the on-screen pad.
        for (int i = 0; i < 5; i++)
        {
            data[i] = new JoypadData();
            data[i].indexPlayer = i;
            data[i].Reset();
        }

        data[0].joypadVisuals = this;

        // setup the AI joypad
        data[4].indexPlayer = -1;

        Reset();
        UpdateControls();
    }

    void Update()
    {
        data[0].UpdateData();
        // Slot 0 is polled even when players is 0; human slots from players up to 3 are not
        // polled.
        for (int i = 1; i < PlayerProfile.Instance.players; i++)
            data[i].UpdateData();
        data[4].UpdateData();
    }

    /// <summary>
    /// Resets only the current slot and re-enables input.
    /// </summary>
    public void Reset()
    {
        data[currentJoypad].Reset();
        ignoreInput = false;
    }

    public void ButtonReset(int button, bool allJoypads = false)
    {
        if (allJoypads == false)
        {
            data[currentJoypad].ButtonReset(button);
        }
        else
        {
            // Covers the human slots only; the AI slot 4 is never reset here.
            for (int i = 0; i < PlayerProfile.Instance.players; i++)
            {
                data[i].ButtonReset(button);
            }
        }
    }

    public bool ButtonPush(int button, bool anyJoypad = false, Game.Team onlyTeam = Game.Team.NotSet)
    {
        PlayerProfile pp = PlayerProfile.Instance;
        if (!anyJoypad)
            return data[currentJoypad].ButtonPush(button);
        else
        {
            // Checks human slots in order, optionally only those on onlyTeam, and stops at the
            // first push found; the AI slot is not included.
            for (int i = 0; i < pp.players; i++)
                if (onlyTeam == Game.Team.NotSet || pp.playersTeam[i] == onlyTeam)
                    if (data[i].ButtonPush(button))
                        return true;
            return false;
        }
    }

    public bool ButtonPushAfterStart(int button)
    {
        return data[currentJoypad].ButtonPushAfterStart(button);
    }

    public bool ButtonPushStart(int button)
    {
        return data[currentJoypad].ButtonPushStart(button);
    }

    public bool ButtonPushEnd(int button)
    {
        return data[currentJoypad].ButtonPushEnd(button);
    }
}
