/*
 * Tracks play sessions across launches and focus changes, keeping counters and start and stop
 * times in a binary file. One persistent instance loads the file in Awake. It stamps the stop time
 * and saves whenever focus is lost, and reloads the file when focus returns. If the app was away
 * for at least 30 minutes, it sends the finished session to Unity Analytics and starts a new one.
 * UseHint and CompleteLevel change memory only, so their counts reach the file at the next save.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;
using UnityEngine.Analytics;

public class SessionManager : MonoBehaviour
{

    /// <summary>
    /// DateTime.MinValue marks a time that has never been set; Awake and OnApplicationFocus test
    /// for it.
    /// </summary>
    [Serializable]

    private class SessionData
    {
        public int hintsUsed = 0;
        public int levelsCompleted = 0;
        public int gemsUsed = 0;
        public int numSessions = 0;
        public DateTime sessionStartTime = DateTime.MinValue;
        public DateTime sessionStopTime = DateTime.MinValue;
    }
    private static SessionManager instance = null;
    private SessionData data = new SessionData();

    public void UseHint()
    {
        data.hintsUsed++;
    }

    public void CompleteLevel()
    {
        data.levelsCompleted++;
    }

    public int GetLevelsCompleted()
    {
        return data.levelsCompleted;
    }

    public int GetHintsUsed()
    {
        return data.hintsUsed;
    }

    /// <summary>
    /// Measures from the current session's start. For example, a start at 14:00 and a call at
    /// 14:12:30 give 12.5.
    /// </summary>
    public float GetSessionMinutes()
    {
        return (float)((DateTime.Now - data.sessionStartTime).TotalMinutes);
    }

    public static SessionManager GetInstance()
    {
        if (instance == null)
        {
            instance = new SessionManager();
        }

        return instance;
    }

    /// <summary>
    /// The first instance registers itself and survives scene loads; a later one removes only this
    /// component and skips loading. With no file, or a session missing either time, a fresh session
    /// begins with zeroed hint and level counts, while numSessions is kept.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            Destroy(this);
            return;
        }

        Load();
        if (data.sessionStopTime == DateTime.MinValue || data.sessionStartTime == DateTime.MinValue)
        {
            data.sessionStartTime = DateTime.Now;
            data.hintsUsed = 0;
            data.levelsCompleted = 0;
            Save();
        }
    }

    void OnApplicationFocus(bool focusStatus)
    {
        if (focusStatus)
        {
            Load();

            // Example: focus lost at 10:00 and regained at 10:45 gives 45 minutes, so the old
            // session is reported and replaced. Regained at 10:20, the same session simply
            // continues.
            if (data.sessionStopTime != DateTime.MinValue && ((DateTime.Now - data.sessionStopTime).TotalMinutes) >= 30)
            {
                SendEvent();
                Reset();
            }
        }
        else
        {
            data.sessionStopTime = DateTime.Now;
            Save();
        }
    }

    void SendEvent()
    {
        // The ending session's stop minus its start, for example 9:00 to 9:40 gives 40. Time spent
        // away is not counted.
        float dt = (float)(data.sessionStopTime - data.sessionStartTime).TotalMinutes;

        Analytics.CustomEvent("SessionEnd",new Dictionary<string, object>
        {
            { "Time(mins)", dt },
            { "Hints", GetHintsUsed() },
            { "LevelCompleted", GetLevelsCompleted() },
        });

        // The hasPlayedBefore key limits FirstSessionEnd to one send while that PlayerPrefs key
        // exists.
        if (!PlayerPrefs.HasKey("hasPlayedBefore"))
        {
            PlayerPrefs.SetInt("hasPlayedBefore", 1);

            Analytics.CustomEvent("FirstSessionEnd", new Dictionary<string, object>
        {
            { "Time(mins)", dt },
            { "Hints", GetHintsUsed() },
            { "LevelCompleted", GetLevelsCompleted() },
        });
        }
    }

    void Reset()
    {
        data.numSessions++;

        data.sessionStartTime = DateTime.Now;
        
        data.hintsUsed = 0;
        data.levelsCompleted = 0;
        Save();
    }

    /// <summary>
    /// Fields are written in a fixed order: four Int32 values, then both times as Int64 through
    /// ToBinary. Load reads in the same order, so the two methods must change together.
    /// </summary>
    void Save()
    {
        if (data != null)
        {
            FileStream file = File.Create(Application.persistentDataPath + "/" + "sessionData.gd");
            BinaryWriter writer = new BinaryWriter(file);
            writer.Write(data.hintsUsed);
            writer.Write(data.levelsCompleted);
            writer.Write(data.gemsUsed);
            writer.Write(data.numSessions);
            writer.Write(data.sessionStartTime.ToBinary());
            writer.Write(data.sessionStopTime.ToBinary());
            writer.Close();
        }
    }

    void Load()
    {
        if (File.Exists(Application.persistentDataPath + "/" + "sessionData.gd"))
        {
            FileStream file = File.Open(Application.persistentDataPath + "/" + "sessionData.gd", FileMode.Open);
            BinaryReader reader = new BinaryReader(file);
            try
            {
                SessionData loaded = new SessionData();
                loaded.hintsUsed = reader.ReadInt32();
                loaded.levelsCompleted = reader.ReadInt32();
                loaded.gemsUsed = reader.ReadInt32();
                loaded.numSessions = reader.ReadInt32();
                loaded.sessionStartTime = DateTime.FromBinary(reader.ReadInt64());
                loaded.sessionStopTime = DateTime.FromBinary(reader.ReadInt64());
                // Assigned only after every read succeeds, so a short or corrupt file leaves the
                // previous data untouched.
                data = loaded;
            }
            catch (Exception)
            {
                // Unreadable session file: keep the current data.
            }
            reader.Close();
        }
    }
}
