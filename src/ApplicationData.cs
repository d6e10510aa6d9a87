/*
 * Holds the game's shared state in static fields and keeps part of it in PlayerPrefs. Init reads
 * stored settings, the track id counter and the unlocked level count into the fields. SaveTrack,
 * LoadTrack and UpdateTrackBestTime move the current level statistics between the fields and
 * per-track keys, and every info and data string passes through Encrypt and Decrypt on the way.
 * Encrypt gives the same output for the same input, so it is used for key names as well as values.
 * A separate registry keeps FX audio sources with their base volumes so one global effects level
 * can be applied to all of them.
 */
using UnityEngine;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Collections.Generic;

public class ApplicationData : MonoBehaviour 
{
	// level
	public const string LEVEL_BASE = "/Level";
	public const string CANVAS_BASE = "/MainMenu/Canvas";

	// buttons
    private const string ButtonsScorePage1 = "/Level/GameControl/Canvas/Score/ScorePage1/ImageBuildResultBG/";
	public const string BUTTON_GAME_NEXTPAGE = ButtonsScorePage1 + "ImageNextPage";
	
    private const string ButtonsScorePage2 = "/Level/GameControl/Canvas/Score/ScorePage2/ImageRaceResultBG/Buttons/";
	public const string BUTTON_GAME_RESTARTLEVEL = ButtonsScorePage2 + "ButtonRestartLevel";
	public const string BUTTON_GAME_DRIVEAGAIN = ButtonsScorePage2 + "ButtonDriveAgain";
	public const string BUTTON_GAME_NEXTLEVEL = ButtonsScorePage2 + "ImageNextLevel";
	public const string BUTTON_GAME_EXIT = ButtonsScorePage2 + "ButtonExit";

    private const string ButtonsPause = "/Level/GameControl/Canvas/Pause/ImagePauseBG/Buttons/";
	public const string BUTTON_PAUSE_RESTARTLEVEL = ButtonsPause + "ButtonRestartLevel";
	public const string BUTTON_PAUSE_RESTARTRACE = ButtonsPause + "ButtonsMove/ButtonRestartRace";
	public const string BUTTON_PAUSE_EXIT = ButtonsPause + "ButtonsMove/ButtonExit";
	public const string BUTTON_PAUSE_MOVEBUTTONS = ButtonsPause + "ButtonsMove";

	public const string BUTTON_PAUSE = "/Level/GameControl/Canvas/ImagePause";
	public const string READY_TO_SAVE_TEXT = "/Level/GameControl/Canvas/TextReadyToSave";
    // objects
	public const string MAINCAMERA = "/Level/GameControl/Main Camera";
	public const string QUADINFO = "/Level/GameControl/QuadInfo";
	public const string PLAYER = "/Level/GameControl/Car";
	public const string START = "/Level/Start";
	public const string NETWORKCONTROLLER = "/NetworkController";
	public const string CARDAMAGETEXT = "GameControl/Canvas/Drive/TextDamageInfo";
    // level data
    public static int level_number = 0;
	public static int level_build_price = 0;
	public static int level_build_points = 0;
	public static int level_build_bonus_points = 0;
	public static string level_build_result;
	public static float level_race_time = 0;
    public static float track_best_time = 0;
	public static int level_score = 0;
	public static string track_name;
	
	// game
	public static PlayState play_state = PlayState.BUILD;
    public static bool use_additive_loader = false;
    public static bool pause = false;
    public static bool quit = false;
    public static bool intro_played = false;
    public static ControlMode control_mode = ControlMode.DUAL_TOUCH;
    public static CameraMode camera_mode = CameraMode.STATIC;
    public static bool mute = false;
    public static float volume_fx = 0.8f;
    public static float volume_music = 0.8f;
    public static int load_level = 0;
    public static int load_track_id = 0;
    public static bool is_campain = false;
    public static int track_id = -1;
    public static bool died = false;
    public static float died_time_add = 120f;
    public static string versiontxt = "T-1.0";
    public static bool race_only = false;

    public static bool is_network_game = false;
    public static string network_player_name = string.Empty;
    public static int network_port = 25000;


    // level_clear_data
    public static float level_car_damage = 0;
    public static int level_race_points = 225;

    public static int current_level = 0;
    public static bool is_besttime = false;
    public static int unlocked_levels = 0;
    public static int max_level = 50;
    public static MainMenuController.MainMenuMode mainmenu_mode = MainMenuController.MainMenuMode.MAIN;
    public static bool main_menu_reload = false;
    public static int car_number = 0;
    public static bool allow_screenshot = false;
    public static int games_played = 0;
    public static GameMode game_mode = GameMode.NONE;
    /// <summary>
    /// Id that the next saved track will get; it starts at 1 and is persisted under
    /// "next_track_id", so ids keep rising across sessions and are not handed out again after
    /// DeleteTrack.
    /// </summary>
    private static int next_track_id = 1;
    /// <summary>
    /// Key material shared by Encrypt and Decrypt; both derive the same key and IV from these, so
    /// changing any of them leaves every stored encrypted key and value unreadable.
    /// </summary>
    private static readonly string PasswordHash = "aaggfssfhshssg2322";
    private static readonly string SaltKey = "9938y42o";
    private static readonly string VIKey = "ppodfucwgw37672u";
    /// <summary>
    /// Parallel lists: BaseVolume[i] is the per-source factor of AudioSources[i], so every add and
    /// remove must touch both lists at the same index.
    /// </summary>
    private static List<AudioSource> AudioSources = new List<AudioSource>();
    private static List<float> BaseVolume = new List<float>();
    public enum CameraMode
    {
        STATIC,
        FOLLOW
    }

    public enum ControlMode
    {
        SINGLE_TOUCH,
        DUAL_TOUCH,
        KEYBOARD
    }

    public enum PlayState
    {
        BUILD,
        DRIVE,
        SCORE
    }

    /// <summary>
    /// NONE takes 0 implicitly, so BUILD_N_DRIVE has the same value as NONE and a comparison
    /// against either one matches both.
    /// </summary>
    public enum GameMode
    {
        NONE,
        CAMPAIN,
        NEWTRACK,
        TRACK_RACE,
        TRACK_RACE_FAVORITE,
        NETWORK_FULL,
        NETWORK_RACE,
        // The network game mode number for Build'n'Drive; NetworkController takes any other number for a race.
        BUILD_N_DRIVE = 0
    }

    /// <summary>
    /// Loads settings from PlayerPrefs. A missing control_mode defaults to 1, which maps to
    /// SINGLE_TOUCH; a stored value other than 0 or 1 leaves the field unchanged, and KEYBOARD is
    /// never restored. unlocked_levels is reset to 0 and read only when its encrypted key exists,
    /// and int.Parse throws if the decrypted text is not a number.
    /// </summary>
    public static void Init()
    {
        switch (PlayerPrefs.GetInt("control_mode", 1))
        {
            case 0:
                control_mode = ControlMode.DUAL_TOUCH;
                break;

            case 1:
                control_mode = ControlMode.SINGLE_TOUCH;
                break;
        }
        switch (PlayerPrefs.GetInt("camera_mode", 0))
        {
            case 0:
                camera_mode = CameraMode.STATIC;
                break;

            case 1:
                camera_mode = CameraMode.FOLLOW;
                break;
        }
        if (PlayerPrefs.HasKey("next_track_id"))
            next_track_id = PlayerPrefs.GetInt("next_track_id");

        unlocked_levels = 0;
        // The key name is encrypted too; because Encrypt is deterministic, SetUnlockedLevels
        // writes under this very same key.
        string key = Encrypt("unlocked_levels");
        if (PlayerPrefs.HasKey(key))
            unlocked_levels = int.Parse(Decrypt(PlayerPrefs.GetString(key, Encrypt("0"))));
        car_number = PlayerPrefs.GetInt("CarNumber", 1);
        volume_fx = PlayerPrefs.GetFloat("VolumeFX", 0.8f);
        volume_music = PlayerPrefs.GetFloat("VolumeMusic", 0.8f);
        Debug.Log(System.DateTime.Now.ToString("d/M/yyyy"));
    }

    /// <summary>
    /// Returns the id of the most recently assigned track, e.g. 4 when next_track_id is 5, and 0
    /// while no track has been saved.
    /// </summary>
    public static int GetLastTrackID()
    {
        return (next_track_id - 1);
    }

    /// <summary>
    /// Assigns next_track_id to track_id, advances and saves the counter at once, then returns the
    /// assigned id. From next_track_id 3 it sets track_id to 3, stores 4 and returns 3.
    /// </summary>
    public static int GetNewTrackID()
    {
        track_id = next_track_id;
        next_track_id++;
        PlayerPrefs.SetInt("next_track_id", next_track_id);
        PlayerPrefs.Save();
        return (next_track_id - 1);
    }

    public static string TrackName(int track_id)
    {
        return "track_" + track_id;
    }

    /// <summary>
    /// Saves the current statistics as a new track under a fresh id. The info string holds eight
    /// fields, each followed by '|': level, build price, build points, build result, race time, car
    /// damage, race points and score, and LoadTrack reads them back by these indices. When died is
    /// set the score field is written as 0. The is_campain parameter, not the static field, decides
    /// whether the marker key read by IsCampainTrack is written.
    /// </summary>
    public static void SaveTrack(bool is_campain, string track_data)
    {
        track_name = TrackName(GetNewTrackID());
        string info;
        if (!died)
        {
            info = string.Empty +
                current_level + "|" +
                level_build_price + "|" +
                level_build_points + "|" +
                level_build_result + "|" +
                level_race_time + "|" +
                level_car_damage + "|" +
                level_race_points + "|" +
                level_score + "|";
        }
        else
        {
            info = string.Empty +
               current_level + "|" +
               level_build_price + "|" +
               level_build_points + "|" +
               level_build_result + "|" +
               level_race_time + "|" +
               level_car_damage + "|" +
               level_race_points + "|" +
               0 + "|";
        }
        // Key names stay plain, such as track_7_info and track_7_data; only the values are
        // encrypted.
        PlayerPrefs.SetString(track_name + "_info", Encrypt(info));
        PlayerPrefs.SetString(track_name + "_data", Encrypt(track_data));
        if (is_campain)
            PlayerPrefs.SetString(track_name + "_campain", "1");
        PlayerPrefs.Save();
    }

    public static void SetUnlockedLevels(int levels)
    {        
        unlocked_levels = levels;
        PlayerPrefs.SetString(Encrypt("unlocked_levels"), Encrypt(levels.ToString()));
    }

    /// <summary>
    /// Overwrites the stored race time (field 4) of the current track with level_race_time and
    /// mirrors it in track_best_time; it is skipped when track_name is empty or the race ended in
    /// death. Splitting "a|b|...|h|" gives nine parts with an empty last one, so the loop stops one
    /// short and re-adds each '|' to rebuild the same layout.
    /// </summary>
    public static void UpdateTrackBestTime()
    {
        if (track_name == string.Empty)
            return;
        if (died)
            return;
        string info = Decrypt(PlayerPrefs.GetString(track_name + "_info"));
        string[] splitted = info.Split(new char[] { '|' });
        splitted[4] = level_race_time.ToString();
        track_best_time = level_race_time;
        info = string.Empty;
        for (int i = 0; i < splitted.Length - 1; i++)
            info += splitted[i] + "|";
        PlayerPrefs.SetString(track_name + "_info", Encrypt(info));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// True only when the marker key holds "1"; a missing key falls back to "0".
    /// </summary>
    public static bool IsCampainTrack(int track_id)
    {
        string track_name = TrackName(track_id);
        string loaded = PlayerPrefs.GetString(track_name + "_campain", "0");
        return (loaded == "1");
    }

    public static void ResetTrackData()
    {
        level_build_price = 0;
        level_build_points = 0;
        level_build_result = string.Empty;
        level_race_time = 0;
        track_best_time = 0;
        level_car_damage = 0;
        level_race_points = 0;
        level_score = 0;
    }

    /// <summary>
    /// Reads a track's info fields into the level statistics using the index layout of SaveTrack
    /// and sets track_best_time to the stored race time. With load_data false only the statistics
    /// are loaded and an empty string is returned; otherwise the decrypted track data is returned.
    /// A missing info key decrypts to an empty string, and int.Parse of that first field throws.
    /// </summary>
    public static string LoadTrack(int track_id, bool load_data)
    {
        track_name = TrackName(track_id);
        string info = Decrypt(PlayerPrefs.GetString(track_name + "_info", string.Empty));
        string[] splitted = info.Split(new char[] { '|' });
        level_number = int.Parse(splitted[0]);
        level_build_price = int.Parse(splitted[1]);
        level_build_points = int.Parse(splitted[2]);
        level_build_result = splitted[3];
        level_race_time = float.Parse(splitted[4]);
        track_best_time = level_race_time;
        level_car_damage = float.Parse(splitted[5]);
        level_race_points = int.Parse(splitted[6]);
        level_score = int.Parse(splitted[7]);
        if (load_data == false)
            return string.Empty;
        return Decrypt(PlayerPrefs.GetString(track_name + "_data", string.Empty));
    }

    /// <summary>
    /// Removes each per-track key, including a favourite marker that this class never writes, and
    /// the track's image file under TrackImages in persistentDataPath when it exists.
    /// </summary>
    public static void DeleteTrack(int track_id)
    {
        string track_name = TrackName(track_id);
        Debug.Log("delete " + track_id);
        PlayerPrefs.DeleteKey(track_name + "_info");
        PlayerPrefs.DeleteKey(track_name + "_data");
        PlayerPrefs.DeleteKey(track_name + "_campain");
        PlayerPrefs.DeleteKey(track_name + "_favorit");
        string file_name = Application.persistentDataPath + "/TrackImages/track" + track_id + ".jpg";
        if (File.Exists(file_name))
            File.Delete(file_name);


    }

    /// <summary>
    /// Compares the new race time with the stored best: a stored 42.5 and a new 40.1 set
    /// is_besttime, while a stored 0 means no time yet, so any race leaves it false.
    /// </summary>
    public static void CheckBestTime()
    {
        is_besttime = false;

        if ((level_race_time < track_best_time) && (track_best_time > 0))
            is_besttime = true;
    }

    /// <summary>
    /// Writes the integer that Init maps back to the mode; KEYBOARD matches no case, so only the
    /// Save call runs and the earlier stored value stays.
    /// </summary>
    public static void SaveControlMode()
    {
        switch (control_mode)
        {
            case ControlMode.DUAL_TOUCH:
                PlayerPrefs.SetInt("control_mode", 0);
                break;

            case ControlMode.SINGLE_TOUCH:
                PlayerPrefs.SetInt("control_mode", 1);
                break;
        }
        PlayerPrefs.Save();
    }

    public static void SaveCameraMode()
    {
        switch (camera_mode)
        {
            case CameraMode.STATIC:
                PlayerPrefs.SetInt("camera_mode", 0);
                break;

            case CameraMode.FOLLOW:
                PlayerPrefs.SetInt("camera_mode", 1);
                break;
        }
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Encrypts with Rijndael in CBC mode, using a 256-bit key derived by Rfc2898DeriveBytes from
    /// PasswordHash and SaltKey and a fixed IV taken from VIKey, then returns Base64. Zero padding
    /// fills the last block with zero bytes. With key and IV fixed, the same input always yields
    /// the same output, which is what lets encrypted strings serve as PlayerPrefs key names.
    /// </summary>
    public static string Encrypt(string plainText)
    {
        var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);

        var keyBytes = new Rfc2898DeriveBytes(PasswordHash, Encoding.ASCII.GetBytes(SaltKey)).GetBytes(256 / 8);
        var symmetricKey = new RijndaelManaged() { Mode = CipherMode.CBC, Padding = PaddingMode.Zeros };
        var encryptor = symmetricKey.CreateEncryptor(keyBytes, Encoding.ASCII.GetBytes(VIKey));

        byte[] cipherTextBytes;

        using (var memoryStream = new MemoryStream())
        {
            using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
            {
                cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                cryptoStream.FlushFinalBlock();
                // The array is taken after FlushFinalBlock so that the final padded block is
                // included.
                cipherTextBytes = memoryStream.ToArray();
                cryptoStream.Close();
            }
            memoryStream.Close();
        }
        return Convert.ToBase64String(cipherTextBytes);
    }

    /// <summary>
    /// Reverses Encrypt; an empty input returns an empty string before Base64 decoding. Padding is
    /// None because the zero padding is removed by hand: the buffer is as long as the cipher text,
    /// one Read fills it, and trailing '\0' characters are trimmed, so plain text that itself ends
    /// in '\0' loses those characters.
    /// </summary>
    public static string Decrypt(string encryptedText)
    {

        if (encryptedText == string.Empty)
            return string.Empty;

        byte[] cipherTextBytes = Convert.FromBase64String(encryptedText);
        var keyBytes = new Rfc2898DeriveBytes(PasswordHash, Encoding.ASCII.GetBytes(SaltKey)).GetBytes(256 / 8);
        var symmetricKey = new RijndaelManaged() { Mode = CipherMode.CBC, Padding = PaddingMode.None };

        var decryptor = symmetricKey.CreateDecryptor(keyBytes, Encoding.ASCII.GetBytes(VIKey));
        var memoryStream = new MemoryStream(cipherTextBytes);
        var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read);
        byte[] plainTextBytes = new byte[cipherTextBytes.Length];

        var decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);
        memoryStream.Close();
        cryptoStream.Close();

        return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount).TrimEnd("\0".ToCharArray());
    }

    public static void RegisterFXAudioSource(AudioSource audio)
    {
        RegisterFXAudioSource(audio, 1);
    }

    /// <summary>
    /// Sets the source to volume_fx times its own factor and records both values so SetFXVolumes
    /// can rescale it later; a factor of 0.5 with volume_fx 0.8 gives 0.4.
    /// </summary>
    public static void RegisterFXAudioSource(AudioSource audio, float volume)
    {
        audio.volume = volume_fx * volume;
        BaseVolume.Add(volume);
        AudioSources.Add(audio);
    }

    /// <summary>
    /// Walks backwards so RemoveAt does not shift entries that are not yet checked; a destroyed
    /// Unity object compares equal to null.
    /// </summary>
    public static void UpdateFXAudioSources()
    {
        // remove destroyed fx sources
        for (int i = AudioSources.Count - 1; i >= 0; i--)
        {
            if (AudioSources[i] == null)
            {
                AudioSources.RemoveAt(i);
                BaseVolume.RemoveAt(i);
            }
        }

    }

    /// <summary>
    /// Applies a new global FX level to each live source times its factor; volume_fx itself is not
    /// changed here.
    /// </summary>
    public static void SetFXVolumes(float volume)
    {
        for (int i = 0; i < AudioSources.Count; i++)
        {
            AudioSource audio = AudioSources[i];
            if (audio != null)
                audio.volume = volume * BaseVolume[i];
        }
    }

    public static AudioSource Music;
    /// <summary>
    /// Music holds only the last registered source, which is set to volume_music.
    /// </summary>
    public static void RegisterMusicAudiosSource(AudioSource music)
    {
        Music = music;
        music.volume = volume_music;
    }
}
