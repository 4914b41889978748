/*
 * Stores string values under string keys in two parallel lists that JsonUtility writes to and
 * reads from a file; the typed getters and setters convert through getString and setString, so
 * bools and ints are kept as text.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// A key/value store kept as JSON in a file. Every value is held as a string.
/// </summary>
[System.Serializable]
public class PList
{
    /// <summary>
    /// Entry i's value is values[i]; setString grows both lists together to keep them aligned.
    /// </summary>
    public List<string> keys = new List<string>();
    public List<string> values = new List<string>();

    public static PList Load(string path)
    {
        PList plist = new PList();
        if (File.Exists(path))
        {
            // A missing file leaves the store empty, so every getter returns its default.
            JsonUtility.FromJsonOverwrite(File.ReadAllText(path), plist);
        }
        return plist;
    }

    public void Save(string path)
    {
        File.WriteAllText(path, JsonUtility.ToJson(this));
    }

    public string getString(string key, string def)
    {
        int index = keys.IndexOf(key);
        return index < 0 ? def : values[index];
    }

    public void setString(string key, string value)
    {
        int index = keys.IndexOf(key);
        if (index < 0)
        {
            keys.Add(key);
            values.Add(value);
        }
        else
        {
            values[index] = value;
        }
    }

    public bool getBool(string key, bool def)
    {
        string value = getString(key, null);
        // Text other than "true" or "false" (in any case) makes bool.Parse throw instead of
        // returning def.
        return value == null ? def : bool.Parse(value);
    }

    public void setBool(string key, bool value)
    {
        setString(key, value.ToString());
    }

    public int getInt(string key, int def)
    {
        string value = getString(key, null);
        // Parsed in the invariant culture, matching how setInt writes it.
        return value == null ? def : int.Parse(value, CultureInfo.InvariantCulture);
    }

    public void setInt(string key, int value)
    {
        setString(key, value.ToString(CultureInfo.InvariantCulture));
    }
}
