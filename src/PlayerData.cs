/*
 * Wraps saved progress as properties that keep no state of their own. Each get reads through
 * PlayerPrefs, and each set writes through, under a key spelled exactly as the property name,
 * including ShielCount and HeadStarterCoint. Separate instances, such as the menu's, the run's and
 * those Program.Find creates, therefore see the same values. An unsaved int reads as 0 and an
 * unsaved string as its own default.
 */
using UnityEngine;

/// <summary>
/// The saved progress that the menu and the run share. Each value is read and written through
/// PlayerPrefs under its own name, so it survives a restart.
/// </summary>
public class PlayerData : ScriptableObject
{
    public int CoinsCount
    {
        get { return PlayerPrefs.GetInt("CoinsCount", 0); }
        set { PlayerPrefs.SetInt("CoinsCount", value); }
    }

    public int KeyCount
    {
        get { return PlayerPrefs.GetInt("KeyCount", 0); }
        set { PlayerPrefs.SetInt("KeyCount", value); }
    }

    /// <summary>
    /// Renaming the key string, even to fix its spelling, would leave earlier saves under the old
    /// key, and this would read 0.
    /// </summary>
    public int ShielCount
    {
        get { return PlayerPrefs.GetInt("ShielCount", 0); }
        set { PlayerPrefs.SetInt("ShielCount", value); }
    }

    public int HeadStarterCoint
    {
        get { return PlayerPrefs.GetInt("HeadStarterCoint", 0); }
        set { PlayerPrefs.SetInt("HeadStarterCoint", value); }
    }

    public int HighScore
    {
        get { return PlayerPrefs.GetInt("HighScore", 0); }
        set { PlayerPrefs.SetInt("HighScore", value); }
    }

    public int MagnetLevel
    {
        get { return PlayerPrefs.GetInt("MagnetLevel", 0); }
        set { PlayerPrefs.SetInt("MagnetLevel", value); }
    }

    public int CapLevel
    {
        get { return PlayerPrefs.GetInt("CapLevel", 0); }
        set { PlayerPrefs.SetInt("CapLevel", value); }
    }

    public int DoubleJumpLevel
    {
        get { return PlayerPrefs.GetInt("DoubleJumpLevel", 0); }
        set { PlayerPrefs.SetInt("DoubleJumpLevel", value); }
    }

    public int DoubleCoinLevel
    {
        get { return PlayerPrefs.GetInt("DoubleCoinLevel", 0); }
        set { PlayerPrefs.SetInt("DoubleCoinLevel", value); }
    }

    public int BoostLevel
    {
        get { return PlayerPrefs.GetInt("BoostLevel", 0); }
        set { PlayerPrefs.SetInt("BoostLevel", value); }
    }

    public int MusicPlayed
    {
        get { return PlayerPrefs.GetInt("MusicPlayed", 0); }
        set { PlayerPrefs.SetInt("MusicPlayed", value); }
    }

    public int Music1Owned
    {
        get { return PlayerPrefs.GetInt("Music1Owned", 0); }
        set { PlayerPrefs.SetInt("Music1Owned", value); }
    }

    public int Music2Owned
    {
        get { return PlayerPrefs.GetInt("Music2Owned", 0); }
        set { PlayerPrefs.SetInt("Music2Owned", value); }
    }

    public int Music3Owned
    {
        get { return PlayerPrefs.GetInt("Music3Owned", 0); }
        set { PlayerPrefs.SetInt("Music3Owned", value); }
    }

    /// <summary>
    /// Unlike the other ints, an unsaved value reads as 1; it changes only once something stores
    /// another value.
    /// </summary>
    public int FirstTimePlaying
    {
        get { return PlayerPrefs.GetInt("FirstTimePlaying", 1); }
        set { PlayerPrefs.SetInt("FirstTimePlaying", value); }
    }

    public int FirstTimeLoginFacebook
    {
        get { return PlayerPrefs.GetInt("FirstTimeLoginFacebook", 0); }
        set { PlayerPrefs.SetInt("FirstTimeLoginFacebook", value); }
    }

    public int FacebookLoggedIn
    {
        get { return PlayerPrefs.GetInt("FacebookLoggedIn", 0); }
        set { PlayerPrefs.SetInt("FacebookLoggedIn", value); }
    }

    /// <summary>
    /// Stored as a string; an unsaved value reads as "ON".
    /// </summary>
    public string SoundOn
    {
        get { return PlayerPrefs.GetString("SoundOn", "ON"); }
        set { PlayerPrefs.SetString("SoundOn", value); }
    }

    public string LastRewardedVideoPlayed
    {
        // Stored as a string whose unsaved default is "0", not an int, so it is read with
        // GetString.
        get { return PlayerPrefs.GetString("LastRewardedVideoPlayed", "0"); }
        set { PlayerPrefs.SetString("LastRewardedVideoPlayed", value); }
    }
}
