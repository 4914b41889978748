using UnityEngine;

/// <summary>
/// The devices behind the four player slots and the HUD. Slot 0 is the keyboard and joystick 1;
/// slots 1 to 3 are joysticks 2 to 4. Joystick n's axes are the Input axes "Joy{n}X" and
/// "Joy{n}Y" (up is positive); its buttons 1 and 2 are Joystick{n}Button0 and Button1.
/// </summary>
public class GameEngineInput : GameEngineSingleton<GameEngineInput>
{
    public delegate void OnControllerDisconnectedDelegate();
    public static event OnControllerDisconnectedDelegate onControllerDisconnected;

    private static readonly KeyCode[,] joystickButtons =
    {
        { KeyCode.Joystick1Button0, KeyCode.Joystick1Button1 },
        { KeyCode.Joystick2Button0, KeyCode.Joystick2Button1 },
        { KeyCode.Joystick3Button0, KeyCode.Joystick3Button1 },
        { KeyCode.Joystick4Button0, KeyCode.Joystick4Button1 },
    };

    private string[] joystickNames;

    public bool hasTouch
    {
        get { return Input.touchSupported; }
    }

    public Touch[] touches
    {
        get { return Input.touches; }
    }

    void Awake()
    {
        joystickNames = Input.GetJoystickNames();
    }

    void Update()
    {
        // Unity keeps a disconnected joystick's place in the list with an empty name.
        string[] names = Input.GetJoystickNames();
        bool disconnected = false;
        for (int i = 0; i < joystickNames.Length; i++)
        {
            if (joystickNames[i] != string.Empty && (i >= names.Length || names[i] == string.Empty))
                disconnected = true;
        }
        joystickNames = names;

        if (disconnected && onControllerDisconnected != null)
        {
            onControllerDisconnected();
        }
    }

    public Vector2 GetJoy(int slot)
    {
        int joystick = slot + 1;
        Vector2 joy = new Vector2(Input.GetAxis("Joy" + joystick + "X"), Input.GetAxis("Joy" + joystick + "Y"));

        if (slot == 0)
        {
            if (Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A)) joy.x -= 1;
            if (Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D)) joy.x += 1;
            if (Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.S)) joy.y -= 1;
            if (Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.W)) joy.y += 1;
        }

        if (joy.magnitude > 1)
            joy.Normalize();
        return joy;
    }

    /// <summary>
    /// button is 1 (pass / defend) or 2 (shoot / slide).
    /// </summary>
    public bool GetButton(int slot, int button)
    {
        if (Input.GetKey(joystickButtons[slot, button - 1]))
            return true;

        if (slot == 0)
        {
            if (button == 1)
                return Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl) || Input.GetKey(KeyCode.Comma);
            return Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt) || Input.GetKey(KeyCode.Period);
        }
        return false;
    }

    public bool GetButtonDown(string name)
    {
        switch (name)
        {
            case "Pause":
                return Input.GetKeyDown(KeyCode.Escape);
            case "Submit":
                return Input.GetKeyDown(KeyCode.Return);
        }
        throw new System.ArgumentException("Input Button " + name + " is not setup.");
    }

    public bool IsControllerConnected()
    {
        return GetControllerName() != string.Empty;
    }

    /// <summary>
    /// The first connected joystick's name, empty when none is connected.
    /// </summary>
    public string GetControllerName()
    {
        foreach (string name in Input.GetJoystickNames())
        {
            if (name != string.Empty)
                return name;
        }
        return string.Empty;
    }
}
