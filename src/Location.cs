using UnityEngine;

/// <summary>
/// One of the pitch backgrounds under "Locations"; Game shows the one whose number it picks
/// (0 for space, 1 to 5 for the stadiums).
/// </summary>
public class Location : MonoBehaviour
{
    public int no;
}
