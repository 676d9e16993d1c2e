/*
 * Runs the end-of-level popup. Start caches the chef points and level thresholds before the
 * round's points are counted, sends milestone analytics and hides the popup. Show later slides the
 * popup in and picks one action button, and when the slide ends it eases the progress bar and
 * counts the points up from the cached start. Next leaves for pack selection or the play scene,
 * depending on whether ShowPackCompleted was used.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;

public class EndLevelController : MonoBehaviour
{
    private const float progressBarStartX = -180f;
    private const float chefAnimateTime = 0.85f;
    public GameObject endLevelGroup;
    public GameObject popupGroup;
    public GameObject progressBar;
    public Text chefPoints;
    public Text chefTitle;

    public Image titleImage;
    public Sprite packCompletedSprite;

    public PlayController play;
    public AudioSource roundWinSound;
    public AudioSource countUpPointsSound;
    public AudioSource levelUpChime;

    public GameObject levelUpParticles;

    public GameObject levelUpNotif;
    public GameObject nextGroup;
    public GameObject rateGroup;
    public GameObject giftGroup;
    public GameObject chefHat;
    public GameObject spinner;

    public GameObject excitingBitsPrefab;
    public GameObject exciteParentHat;
    public GameObject exciteParentLevelUp;

    private int startChefPoints;
    private int startNextLevelUnlock;
    private int startLevelUnlock;
    private bool isPackCompleted;

    private bool hasRated;

    // Start is called before the first frame update
    void Start()
    {
        startNextLevelUnlock = NewGameDataManager.GetNextChefLevelUnlock();
        startChefPoints = NewGameDataManager.GetChefPoints();
        chefPoints.text = "" + startChefPoints;
        chefTitle.text = NewGameDataManager.GetChefLevelName();
        startLevelUnlock = NewGameDataManager.GetChefLevelUnlock();
        // Fraction of the way from the current level's threshold to the next; e.g. unlock 100,
        // next 200 and points 150 give 0.5.
        float percent = (1.0f*(startChefPoints - startLevelUnlock)) / (startNextLevelUnlock - startLevelUnlock);
        rateGroup.SetActive(false);
        nextGroup.SetActive(false);
        // Milestone events fire only when the current level number and the saved level number are
        // both 2, 10 or 100.
        if (NewGameDataManager.CurrentLevelNumber == 2 && NewGameDataManager.GetLevelNumber() == 2)
        {
            Tenjin.getInstance(Setup.TENJIN_API_KEY).SendEvent("2_games_played");
        }
        if (NewGameDataManager.CurrentLevelNumber == 10 && NewGameDataManager.GetLevelNumber() == 10)
        {
            Tenjin.getInstance(Setup.TENJIN_API_KEY).SendEvent("10_games_played");
        }
        if (NewGameDataManager.CurrentLevelNumber == 100 && NewGameDataManager.GetLevelNumber() == 100)
        {
            Tenjin.getInstance(Setup.TENJIN_API_KEY).SendEvent("100_games_played");
        }
        if(NewGameDataManager.CurrentLevelNumber == 45 && NewGameDataManager.GetLevelNumber() == 45)
        {
            rateGroup.SetActive(true);
        }
        else 
        {
            nextGroup.SetActive(true);
        }
        SetProgressBar(percent);
        
        endLevelGroup.SetActive(false);
    }

    /// <summary>
    /// Shows the same popup, then marks the pack as done so Next goes to pack selection, and swaps
    /// the title for a localized image.
    /// </summary>
    public void ShowPackCompleted()
    {
        Show();
        isPackCompleted = true;
        titleImage.sprite = LocalizationManager.instance.GetLocalizedSprite("packcomplete");
    }

    private static float lastFSAdTime = 0;

    /// <summary>
    /// Plays the win sound, places the popup 600 units above centre and eases it down over 0.85 s.
    /// Only after the slide completes do the bar and the count-up start, while exactly one of the
    /// gift, rate and next buttons is made active right away.
    /// </summary>
    public void Show()
    {
        Debug.Log("Showing end level popup");
        roundWinSound.Play();
        giftGroup.SetActive(false);
        endLevelGroup.SetActive(true);
        popupGroup.SetActive(true);
        popupGroup.transform.localPosition = new Vector2(0f, 600f);
        Easer.Instance.Ease(Easings.Functions.BackEaseInOut, popupGroup.transform, new Vector2(0f, 600f), new Vector2(0f, 0f), chefAnimateTime,
        () =>
        {
            // Clamped to 1 so a level-up fills the bar instead of running past its end.
            float progressPercent = Mathf.Min(1.0f, (1.0f*(NewGameDataManager.GetChefPoints() - startLevelUnlock)) / (startNextLevelUnlock - startLevelUnlock));
            SetProgressBarEase(progressPercent);
            StartCoroutine(IncPoints());
        });

        // A level-up takes priority over the rating prompt: it grants one loot box and shows the
        // gift button, whose handler later reveals next.
        if(NewGameDataManager.GetChefPoints() >= startNextLevelUnlock)
        {
            giftGroup.SetActive(true);
            rateGroup.SetActive(false);
            nextGroup.SetActive(false);
            LootBoxController.Add(1);
            Analytics.CustomEvent("leveledUp");
        }
        else if(NewGameDataManager.CurrentLevelNumber == 45 && NewGameDataManager.GetLevelNumber() == 45 && PlayerPrefs.GetInt("hasRated", 0) == 0)
        {
            rateGroup.SetActive(true);
            nextGroup.SetActive(false);
            giftGroup.SetActive(false);
            PlayerPrefs.SetInt("hasRated", 1);
        }
        else 
        {
            nextGroup.SetActive(true);
            giftGroup.SetActive(false);
            rateGroup.SetActive(false);
        }
    }

    public void HideGiftButton()
    {
        Analytics.CustomEvent("clickedLevelUpGift");
        giftGroup.SetActive(false);
        nextGroup.SetActive(true);
    }

    /// <summary>
    /// Raises the shown points one at a time until they match the current total, spreading the
    /// steps over chefAnimateTime; e.g. 17 points gained gives 0.85 / 17 = 0.05 s per point.
    /// </summary>
    IEnumerator IncPoints()
    {
        float startTime = Time.time;
        int currChefPoints = startChefPoints;
        float secondsPerPoint = chefAnimateTime / (NewGameDataManager.GetChefPoints() - startChefPoints);
        float pitchShiftTicker = 0.0f;
        bool chimePlayed = false;
        while(currChefPoints < NewGameDataManager.GetChefPoints())
        {
            if(Time.time - startTime > secondsPerPoint)
            {
                // Each tick raises the pitch by 0.08, so the fifth point plays at pitch 1.4, and
                // the rise has no cap.
                pitchShiftTicker += 0.08f;
                countUpPointsSound.pitch = 1.0f + pitchShiftTicker;
                countUpPointsSound.Play();
                currChefPoints++;
                chefPoints.text = "" + currChefPoints;
                startTime = Time.time;
                // Points rise by one, so this equality holds exactly once, when the total crosses
                // the cached next threshold; nothing fires if the total never reaches it.
                if(currChefPoints == startNextLevelUnlock)
                {
                    if(!chimePlayed)
                    {
                        levelUpChime.Play();
                        chimePlayed = true;
                    }
                    levelUpNotif.SetActive(true);
                    chefTitle.text = NewGameDataManager.GetChefLevelName();
                    chefTitle.color = new Color(.027f, .364f, .066f);
                    Easer.Instance.SpringScale(chefTitle.gameObject, 10f);
                    levelUpNotif.transform.localScale = Vector3.zero;
                    // The notice pops in over 1 s, and 0.2 s later the hat grows to 1.3 as the
                    // spinner turns on. After a further 0.6 s a burst spawns on the hat, then the
                    // hat squashes to 0.4 and springs back to full size.
                    Sequence s = DOTween.Sequence();
                    s.Append(levelUpNotif.transform.DOScale(Vector3.one, 1f).SetEase(Ease.OutElastic));
                    GameObject obj = Instantiate(excitingBitsPrefab, exciteParentLevelUp.transform);
                    obj.transform.localScale = Vector3.one/2;
                    obj.transform.localPosition = Vector3.zero;
                    Destroy(obj, 3f);
                    s.AppendInterval(0.2f);
                    s.Append(chefHat.transform.DOScale(new Vector3(1.3f, 1.3f, 1.3f), .35f).SetEase(Ease.OutQuad).OnStart(() =>
                    {
                        spinner.SetActive(true);
                    }));
                    s.AppendInterval(0.6f);
                    s.AppendCallback(() =>
                    {
                        GameObject hatObj = Instantiate(excitingBitsPrefab, exciteParentHat.transform);
                        hatObj.transform.localScale = Vector3.one/1.1f;
                        hatObj.transform.localPosition = Vector3.zero;
                        Destroy(hatObj, 3f);
                    });
                    s.Append(chefHat.transform.DOScale(new Vector3(.4f, .4f, .4f), .2f));
                    s.Append(chefHat.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutElastic));
                }   
            }
            yield return null;
        }
    }

    public void SetProgressBar(float percent)
    {
        // Maps a fraction to x = -180 + 180 × percent; e.g. 0.5 gives -90 and 1 gives 0.
        progressBar.transform.localPosition = new Vector2(progressBarStartX + 180f*percent, 0f);
    }

    public void SetProgressBarEase(float percent)
    {
        Easer.Instance.Ease(Easings.Functions.Linear, progressBar.transform, progressBar.transform.localPosition, new Vector2(progressBarStartX + 180f*percent, 0f), .75f, null);
    }

    /// <summary>
    /// Opens the store page and grants 10 stars only on the first tap for this controller instance,
    /// then swaps in the next button.
    /// </summary>
    public void Rate()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.PelbeLio.CrosswordCakes");
        Analytics.CustomEvent("Rate");
        if(!hasRated)
        {
            NewGameDataManager.AddStars(10);
        }
        hasRated = true;
        nextGroup.SetActive(true);
        giftGroup.SetActive(false);
        rateGroup.SetActive(false);
    }

    /// <summary>
    /// Requests a fullscreen ad, then slides the popup 600 units up over 0.75 s. Once it is off
    /// screen it hides the group and fades to pack selection after a completed pack, or back to the
    /// play scene otherwise.
    /// </summary>
    public void Next()
    {
        AdManager.instance.ShowFS();
        if(isPackCompleted)
        {
            Easer.Instance.Ease(Easings.Functions.BackEaseInOut, popupGroup.transform, new Vector2(0f, 0f), new Vector2(0f, 600f), .75f,
            () => 
            {
                endLevelGroup.SetActive(false);
                FadeTransition.FadeOut("PackSelect");
            });
        }
        else
        {
            Easer.Instance.Ease(Easings.Functions.BackEaseInOut, popupGroup.transform, new Vector2(0f, 0f), new Vector2(0f, 600f), .75f,
            () => 
            {
                endLevelGroup.SetActive(false);
                FadeTransition.FadeOut("PlayScene");
            });
        }
    }

    void Update()
    {
    }
}
