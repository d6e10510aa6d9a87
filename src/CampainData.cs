/*
 * Keeps campaign progress, a level, a score and a history of per-level statistics, in one
 * encrypted PlayerPrefs string of the form level|score|stats. In that string the stats are
 * '/'-separated entries, each made of ';'-separated fields. Reload parses the string, the getters
 * read entries by index, and Save appends new_statistic and may raise the unlocked level count.
 */
using System.Security.Cryptography;
using UnityEngine;
using System.Text;
using System;

public class CampainData
{
    // current level
    private string[] raw_data;
    // former statistic itens
    private string raw_statistic;
    // former statistics split
    private string[] raw_statistics;
    // next level
    public int level;
    public int score;
    // new statistic itens saved with the end of the campain or the game over
    public string new_statistic;
    public CampainData()
    {
        Reload();
    }

    public void Reload()
    {
        // With no saved data the default "0|0|" splits into "0", "0" and "", so raw_statistics
        // holds one empty entry; after the first Save that appends a statistic, the first real
        // entry sits at index 1.
        raw_data = ApplicationData.Decrypt(PlayerPrefs.GetString(ApplicationData.Encrypt("CampainData"), ApplicationData.Encrypt("0|0|"))).Split(new char[] { '|' });
        level = int.Parse(raw_data[0]);
        score = int.Parse(raw_data[1]);
        raw_statistic = raw_data[2];
        raw_statistics = raw_statistic.Split(new char[] { '/' });
        new_statistic = string.Empty;
    }

    public string GetCosts(int level)
    {
        if (level >= raw_statistics.Length) return null;

        string[] split = raw_statistics[level].Split(new char[] { ';' });
        return split[0];
    }

    /// <summary>
    /// Formats field 1, a time in seconds, as minutes, seconds and hundredths; 75.5 gives 1, 15 and
    /// 50, shown as "01:15:50".
    /// </summary>
    public string GetTime(int level)
    {
        if (level >= raw_statistics.Length) return null;

        string[] split = raw_statistics[level].Split(new char[] { ';' });
        float time = float.Parse(split[1]);
        int minutes = Mathf.FloorToInt(time / 60.0f);
        int seconds = Mathf.FloorToInt(time % 60);
        int fraction = Mathf.FloorToInt((time * 100) % 100);
        return string.Format("{0:00}:{1:00}:{2:00}", minutes, seconds, fraction);

    }

    public float GetTimeFloat(int level)
    {
        if (level >= raw_statistics.Length) return 0;

        string[] split = raw_statistics[level].Split(new char[] { ';' });
        return float.Parse(split[1]);
    }

    public int GetNumStatistics()
    {
        return raw_statistics.Length;
    }

    public void Save()
    {
        string new_data = string.Empty + level.ToString() + "|" + score.ToString() + "|" + raw_statistic;
        Debug.Log("raw stat " + raw_statistic);
        if (new_statistic != string.Empty)
            new_data += "/" + new_statistic;

        // Unlocks up to the level before the stored next level, so level 6 with 4 unlocked stores
        // 5; SetUnlockedLevels does not save, and the Save call below does.
        if ((level-1) > ApplicationData.unlocked_levels)
        {            
            ApplicationData.SetUnlockedLevels(level - 1);

        }
        PlayerPrefs.SetString(ApplicationData.Encrypt("CampainData"), ApplicationData.Encrypt(new_data));
        PlayerPrefs.Save();
    }

    public void Reset()
    {
        // Keys are given in the form they were written in (CampainCompleted plain), so the same strings are found.
        // unlocked_levels is not deleted here.
        PlayerPrefs.DeleteKey(ApplicationData.Encrypt("CampainData"));
        PlayerPrefs.DeleteKey("CampainCompleted");
    }
}
