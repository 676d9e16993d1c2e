/*
 * Keeps the player's level, stars and chef points in one static cache that is loaded lazily on
 * first access. Every getter loads the data if the cache is empty, and every setter changes it and
 * calls Save, which writes both a JSON file under Application.persistentDataPath and three
 * PlayerPrefs keys. Load falls back to defaults when the file is missing, unreadable or parses to
 * null. It then raises each field to the PlayerPrefs value if that is larger.
 */
using System;
using System.IO;
using UnityEngine;

public static class PlayerData
{
    private const string filePath = "/PlayerData.gd";
    private static PlayerSaveData _playerSaveData;

    public static void Setup()
    {
        Load();
    }

    public static void SetLevelNumber(int levelNum)
    {
        if (_playerSaveData == null)
        {
            Load();
        }

        _playerSaveData.levelNumber = levelNum;

        Save();
    }

    public static void IncLevelNumber()
    {
        if (_playerSaveData == null)
        {
            Load();
        }

        _playerSaveData.levelNumber += 1;

        Save();
    }


    public static int GetLevelNumber()
    {
        if (_playerSaveData == null)
        {
            Load();
        }

        return _playerSaveData.levelNumber;
    }

    public static int GetChefPoints()
    {
        if (_playerSaveData == null)
        {
            Load();
        }

        return _playerSaveData.chefPoints;
    }

    public static void SetChefPoints(int points)
    {
        if (_playerSaveData == null)
        {
            Load();
        }

        _playerSaveData.chefPoints = points;
        Save();
    }
    
    public static void AddChefPoints(int amount)
    {
        if (_playerSaveData == null)
        {
            Load();
        }

        _playerSaveData.chefPoints += amount;
        Save();
    }

    public static int GetStars()
    {
        if (_playerSaveData == null)
        {
            Load();
        }

        return _playerSaveData.stars;
    }

    public static void UseStars(int amount)
    {
        if (_playerSaveData == null)
        {
            Load();
        }

        _playerSaveData.stars -= amount;
        Save();
    }

    public static void SetStars(int amount)
    {
        if (_playerSaveData == null)
        {
            Load();
        }

        _playerSaveData.stars = amount;
        Save();
    }

    public static void AddStars(int amount)
    {
        if (_playerSaveData == null)
        {
            Load();
        }

        _playerSaveData.stars += amount;
        Save();
    }

    private static void Load()
    {
        if (File.Exists(Application.persistentDataPath + filePath))
        {
            try
            {
                string json = File.ReadAllText(Application.persistentDataPath + filePath);

                // A JSON text that parses to null also falls back to the defaults.
                _playerSaveData = JsonUtility.FromJson<PlayerSaveData>(json) ?? new PlayerSaveData();
            }
            catch
            {
                _playerSaveData = new PlayerSaveData();
            }
        }
        else
        {
            _playerSaveData = new PlayerSaveData();
        }

        // Backwards compatibility
        int lastLevelUnlocked = PlayerPrefs.GetInt("playerLevel", 0);
        if(lastLevelUnlocked > _playerSaveData.levelNumber)
        {
            _playerSaveData.levelNumber = lastLevelUnlocked;
        }

        int playerStars = PlayerPrefs.GetInt("playerStars", 0);
        if(playerStars > _playerSaveData.stars)
        {
            _playerSaveData.stars = playerStars;
        }

        int chefPoints = PlayerPrefs.GetInt("playerChefPoints", 0);
        if(chefPoints > _playerSaveData.chefPoints)
        {
            _playerSaveData.chefPoints = chefPoints;
        }

        Debug.Log(lastLevelUnlocked + "," + _playerSaveData.levelNumber);
    }

    private static void Save()
    {
        // Writing the file and PlayerPrefs together keeps both sources equal, so the max check in
        // Load normally changes nothing.
        File.WriteAllText(Application.persistentDataPath + filePath, JsonUtility.ToJson(_playerSaveData));

        PlayerPrefs.SetInt("playerLevel", _playerSaveData.levelNumber);
        PlayerPrefs.SetInt("playerStars", _playerSaveData.stars);
        PlayerPrefs.SetInt("playerChefPoints", _playerSaveData.chefPoints);
        PlayerPrefs.Save();
    }

    [Serializable]
    private class PlayerSaveData
    {
        public int levelNumber = 1;
        public int stars = 50;
        public int chefPoints = 0;
    }
}
