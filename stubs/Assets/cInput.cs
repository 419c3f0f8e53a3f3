// Stand-in for the cInput asset: a key map from action descriptions to a primary and a secondary
// key (KeyCode names, "None" when unbound), read through UnityEngine.Input. An axis "X" is made of
// the actions "X" + Right/Left, Forward/Back or Up/Down (+1/-1), as SetupKeys binds YawLeft and
// YawRight for the "Yaw" axis. ChangeKey waits for the next key pressed and binds it. The player's
// bindings are kept in PlayerPrefs ("cInput." + action = "primary,secondary"), so they outlast a restart.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class cInput
{
    public const string Unbound = "None", Waiting = ". . .";
    const string Pref = "cInput.";
    static readonly string[][] AxisSuffixes = { new[] { "Right", "Left" }, new[] { "Forward", "Back" }, new[] { "Up", "Down" } };
    static readonly Dictionary<string, string[]> keys = new Dictionary<string, string[]>();
    static readonly Dictionary<string, string[]> defaults = new Dictionary<string, string[]>();
    static string waitingFor;
    static int waitingSlot, waitingSince;

    // When false, a key bound by ChangeKey is taken off any other action that had it.
    public static bool allowDuplicates;

    // Sets an action's default keys; the action takes them unless the player's binding is saved.
    public static void SetKey(string description, string primary) { SetKey(description, primary, Unbound); }
    public static void SetKey(string description, string primary, string secondary)
    {
        string[] k = { string.IsNullOrEmpty(primary) ? Unbound : primary, string.IsNullOrEmpty(secondary) ? Unbound : secondary };
        defaults[description] = k;
        keys[description] = PlayerPrefs.HasKey(Pref + description) ? PlayerPrefs.GetString(Pref + description).Split(',') : (string[])k.Clone();
    }

    // Starts rebinding slot 'input' (1 primary, 2 secondary) of an action: the next key pressed on a
    // later frame is bound. Mouse axes cannot be detected here, so mouseAx changes nothing.
    public static void ChangeKey(string description, int input, bool mouseAx)
    {
        if (input < 1 || input > 2) throw new ArgumentOutOfRangeException("input", "1 for the primary key, 2 for the secondary");
        waitingFor = description; waitingSlot = input; waitingSince = Time.frameCount;
    }

    // The key name bound to slot 'input' of an action, or ". . ." while that slot waits for a key.
    public static string GetText(string description, int input)
    {
        Poll();
        if (waitingFor == description && waitingSlot == input) return Waiting;
        string[] k;
        return input >= 1 && input <= 2 && keys.TryGetValue(description, out k) ? k[input - 1] : Unbound;
    }

    // Every binding back to its defaults, the saved ones forgotten; actions without defaults lose their keys.
    public static void ResetInputs()
    {
        waitingFor = null;
        foreach (string description in keys.Keys) PlayerPrefs.DeleteKey(Pref + description);
        keys.Clear();
        foreach (KeyValuePair<string, string[]> d in defaults) keys[d.Key] = (string[])d.Value.Clone();
    }

    public static bool GetKey(string description) { return Any(description, Input.GetKey); }
    public static bool GetKeyDown(string description) { return Any(description, Input.GetKeyDown); }
    public static bool GetKeyUp(string description) { return Any(description, Input.GetKeyUp); }
    public static bool GetButtonDown(string description) { return GetKeyDown(description); }

    // -1, 0 or 1 from the held keys of the axis' two actions.
    public static float GetAxis(string description)
    {
        float v = 0f;
        foreach (string[] s in AxisSuffixes)
        {
            if (GetKey(description + s[0])) v += 1f;
            if (GetKey(description + s[1])) v -= 1f;
        }
        return Mathf.Clamp(v, -1f, 1f);
    }

    static bool Any(string description, Func<string, bool> read)
    {
        Poll();
        string[] k;
        if (!keys.TryGetValue(description, out k)) return false;
        foreach (string name in k) if (name != Unbound && read(name)) return true;
        return false;
    }

    static void Poll()
    {
        if (waitingFor == null || Time.frameCount <= waitingSince) return;
        foreach (KeyCode code in Enum.GetValues(typeof(KeyCode)))
            if (code != KeyCode.None && Input.GetKeyDown(code)) { Bind(waitingFor, waitingSlot, code.ToString()); return; }
    }

    static void Bind(string description, int slot, string key)
    {
        waitingFor = null;
        if (!allowDuplicates)
            foreach (KeyValuePair<string, string[]> a in keys)
                for (int i = 0; i < a.Value.Length; i++)
                    if (string.Equals(a.Value[i], key, StringComparison.OrdinalIgnoreCase)) { a.Value[i] = Unbound; Save(a.Key); }
        string[] b;
        if (!keys.TryGetValue(description, out b)) keys[description] = b = new[] { Unbound, Unbound };
        b[slot - 1] = key;
        Save(description);
    }

    static void Save(string description) { PlayerPrefs.SetString(Pref + description, string.Join(",", keys[description])); }
}
