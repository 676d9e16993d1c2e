/*
 * Runs the gem shop popup. It fills store prices from Purchaser, passes the buy buttons on to it,
 * and offers a rewarded video that grants stars at most once per adWaitTime minutes. The time of
 * the last completed ad is kept in PlayerPrefs, so the cooldown survives restarts. Update
 * refreshes the star count every frame and, while the shop is open, sets the ad button's text and
 * state from the cooldown and from ad readiness.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class GemShopController : MonoBehaviour
{
    public TextMeshProUGUI gemText;
    public GameObject shopGroup;
    public GameObject popup;

    public Text adText;
    public GameObject adButtonImage;
    public Button adButton;

    public TextMeshProUGUI smallPackPrice;
    public TextMeshProUGUI mediumPackPrice;
    public TextMeshProUGUI largePackPrice;
    public TextMeshProUGUI xLargePackPrice;
    public TextMeshProUGUI removeAdsPrice;

    /// <summary>
    /// Stays at the default DateTime.MinValue when nothing is stored, which makes the cooldown
    /// count as long over.
    /// </summary>
    private DateTime lastAdTime;
    /// <summary>
    /// Cooldown length in minutes, shared by HasFreeHint and GetFormattedTimeLeft.
    /// </summary>
    private int adWaitTime = 30; //minutes

    // Use this for initialization
    void Start ()
    {
        this.gemText.text = NewGameDataManager.GetStars().ToString();
        this.shopGroup.SetActive(false);
        if (PlayerPrefs.HasKey("lastAdTime"))
        {
            // Stored as the text of DateTime.ToBinary and decoded back here; a malformed value
            // would make Int64.Parse throw.
            lastAdTime = DateTime.FromBinary(Int64.Parse(PlayerPrefs.GetString("lastAdTime")));
        }
    }

    public void ShowStore()
    {
        SoundManager.Instance.PlayClick();
        this.shopGroup.SetActive(true);
        print(Purchaser.Instance.GetSmallPackPrice());
        // Each label keeps its scene text unless Purchaser returns a string other than "0.01".
        if (Purchaser.Instance.GetSmallPackPrice() != "0.01")
        {
            this.smallPackPrice.text = Purchaser.Instance.GetSmallPackPrice();
        }
        if (Purchaser.Instance.GetMediumPackPrice() != "0.01")
        {
            this.mediumPackPrice.text = Purchaser.Instance.GetMediumPackPrice();
        }
        if (Purchaser.Instance.GetLargePackPrice() != "0.01")
        {
            this.largePackPrice.text = Purchaser.Instance.GetLargePackPrice();
        }
        if (Purchaser.Instance.GetXLargePackPrice() != "0.01")
        {
            this.xLargePackPrice.text = Purchaser.Instance.GetXLargePackPrice();
        }
        if (Purchaser.Instance.GetRemoveAdsPrice() != "0.01")
        {
            this.removeAdsPrice.text = Purchaser.Instance.GetRemoveAdsPrice();
        }
        Easer.Instance.Ease(Easings.Functions.BackEaseInOut, this.popup.transform, new Vector2(0, 600), new Vector2(0, 0), 0.75f);
    }

    public void HideStore()
    {
        SoundManager.Instance.PlayClick();
        Easer.Instance.Ease(Easings.Functions.BackEaseInOut, this.popup.transform, new Vector2(0, 0), new Vector2(0, 600), 0.75f, () =>
        {
            this.shopGroup.SetActive(false);
        });
    }

    public void BuySmall()
    {
        SoundManager.Instance.PlayClick();
        Purchaser.Instance.BuySmallPack();
    }

    public void BuyMedium()
    {
        SoundManager.Instance.PlayClick();
        Purchaser.Instance.BuyMediumPack();
    }

    public void BuyLarge()
    {
        SoundManager.Instance.PlayClick();
        Purchaser.Instance.BuyLargePack();
    }

    public void BuyXLarge()
    {
        SoundManager.Instance.PlayClick();
        Purchaser.Instance.BuyXLargePack();
    }

    public void RemoveAds()
    {
        SoundManager.Instance.PlayClick();
        Purchaser.Instance.BuyRemoveAds();
        
    }

    
    public void WatchAd()
    {
        SoundManager.Instance.PlayClick();
        // Nothing happens when no rewarded video is ready; Update keeps the button disabled in
        // that case.
        if (Advertisement.IsReady("rewardedVideo"))
        {
            var options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show("rewardedVideo", options);
        }
    }

    private void HandleShowResult(ShowResult result)
    {
        // Only a finished view pays 10 stars and restarts the cooldown; skipped and failed views
        // change nothing.
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                NewGameDataManager.AddStars(10);
                lastAdTime = DateTime.Now;
                PlayerPrefs.SetString("lastAdTime", lastAdTime.ToBinary().ToString());
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }
    
    /// <summary>
    /// Formats the remaining cooldown as m:ss. Example with 30 minutes and 12 min 20 s elapsed:
    /// minutes = 30 - 1 - 12 = 17 and seconds = 60 - 20 = 40, giving 17:40. On a whole elapsed
    /// minute seconds would be 60, so the result is 18:00 instead.
    /// </summary>
    private String GetFormattedTimeLeft()
    {
        int minutes = adWaitTime - 1 - (int)((DateTime.Now - lastAdTime).TotalMinutes);
        int seconds = 60 - (DateTime.Now - lastAdTime).Seconds;
        if (seconds == 60) { minutes++; seconds = 0; }
        string secondString;
        if (seconds < 10)
        {
            secondString = "0" + seconds.ToString();
        }
        else
        {
            secondString = seconds.ToString();
        }
        return minutes.ToString() + ":" + secondString;
    }

    /// <summary>
    /// True once adWaitTime minutes have passed since the last completed ad.
    /// </summary>
    public bool HasFreeHint()
    {
        return this.adWaitTime - (DateTime.Now - lastAdTime).TotalMinutes <= 0;
    }

	// Update is called once per frame
	void Update ()
    {
        this.gemText.text = NewGameDataManager.GetStars().ToString();
        if (shopGroup.activeSelf)
        {
            
            // The cooldown takes priority over readiness: the timer shows even when an ad is
            // ready.
            if (!HasFreeHint())
            {
                this.adText.text = GetFormattedTimeLeft();
                this.adButton.interactable = false;
                this.adButtonImage.SetActive(false);
                
            }
            else if (!Advertisement.IsReady("rewardedVideo"))
            {

                // Only English gets the no-ad message; other languages show an empty label.
                if (LocalizationManager.instance.GetCurrentLanguage() == "en")
                {
                    this.adText.text = "No ad available";
                }
                else
                {
                    this.adText.text = string.Empty;
                }
                this.adButton.interactable = false;
                this.adButtonImage.SetActive(false);
            }
            else
            {
                this.adText.text = string.Empty;
                this.adButtonImage.SetActive(true);
                this.adButton.interactable = true;
            }
        }
    }
}
