/*
 * Tracks a loot box count and the date of the last daily gift as static state kept in PlayerPrefs,
 * and each change writes both values. Load restores them and should run before the other calls.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LootBoxController
{
    private const int giftWaitTime = 24;

    private static System.DateTime lastPlayDate = System.DateTime.MinValue;
    private static int numBoxes = 0;

    public static void Add(int num)
    {
        numBoxes += num;
        Save();
    }

    public static int GetNumberLootBoxes()
    {
        return numBoxes;
    }

    public static void Use()
    {
        // The count never drops below zero.
        if (numBoxes > 0)
        {
            numBoxes -= 1;
        }
        Save();
    }

    public static bool CheckFreeGift()
    {
        // Give free box if not yet given today
        if (!GivenGiftToday())
        {
            numBoxes += 1;
            lastPlayDate = System.DateTime.Now;
            Save();
            return true;
        }
        Save();
        return false;
    }

    private static bool GivenGiftToday()
    {
        // While no date is set, as before Load, this check records the current date and still
        // grants the gift.
        if (lastPlayDate == System.DateTime.MinValue)
        {
            lastPlayDate = System.DateTime.Now;
            return false;
        }
        // The check compares calendar dates, not elapsed hours, so a gift at 23:59 allows another
        // at 00:01.
        return lastPlayDate.Date == System.DateTime.Now.Date;
    }

    public static void Load()
    {
        numBoxes = PlayerPrefs.GetInt("lootBoxes", 0);
        // With no saved date the current time is used, so a first launch gets no gift until the
        // next calendar day.
        lastPlayDate = System.DateTime.FromBinary(System.Convert.ToInt64(PlayerPrefs.GetString("lastPlayDate", System.DateTime.Now.ToBinary().ToString())));
    }

    private static void Save()
    {
        PlayerPrefs.SetInt("lootBoxes", numBoxes);
        PlayerPrefs.SetString("lastPlayDate", lastPlayDate.ToBinary().ToString());
        PlayerPrefs.Save();
    }
} 
