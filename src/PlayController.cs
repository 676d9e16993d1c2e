/*
 * Runs one round of a word puzzle: Start picks the level, capped at the last unlocked one, hands
 * it to the board and the letter controller, and sets up tutorials, the extra-word counter and
 * decorations. Played words go through SubmitPlayedWord, which asks the board to classify each
 * word and picks the sound, text colour, popups and counters for that result. A timed coroutine
 * clears the shown word, and any newly played word first cancels the pending clear. Win records
 * the solve, sends analytics to Unity, GameAnalytics and Facebook, and only then opens the end
 * panel chosen from the stored solve result.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.Analytics;
using Facebook.Unity;
using GameAnalyticsSDK;

public class PlayController : MonoBehaviour
{
	public CrosswordBoard board;
    public CakeLettersController cakeLetters;
    public EndLevelController endLevelController;
    public EndPackController endPackController;
    public GemShopController gemShop;
    public ComboController combo;
    public TextMeshProUGUI titleText;

    public GameObject extraWordsPopup;
    public GameObject extraWordsIcon;
    public Transform extraWordsScrollContent;
    public Text extraWordsCountText;
    public GameObject extraWordsListText;

    public TextMesh playedLettersText;
    public GameObject cake;

    public TutorialController tutorial;

    public SpriteRenderer backgroundCloth;

    public ItemTeachingPanel itemPanel;

    public AudioSource InvalidWord;
	public AudioSource DuplicateWord;
	public AudioSource ValidWord;
    public AudioSource ExtraWordsCheerSound;

    public GameObject ExtraWordsParticleSys;
    public GameObject ExtraWordsStar;

    public GameObject freeHintButton;

    public Text infoPopup;

    /// <summary>
    /// Set in Start as the smaller of the last unlocked level and the requested one; Win and the
    /// analytics events use this value.
    /// </summary>
    private int levelNumber;
    private Level level;

    /// <summary>
    /// Filled by Win from NewGameDataManager.SolveLevel and read right after by ShowEndRoundPopup
    /// to choose which end panel to open.
    /// </summary>
    NewGameDataManager.SolveResults solveResult;

     // Number of plays during this app session
    public static int playCount;

    /// <summary>
    /// Starts at 1 and rises with each solved word; DelayAndShowAd resets it to 0 only when an ad
    /// is actually shown.
    /// </summary>
    private int wordsSinceLastAd = 1;
    private int hintsUsed = 0;

    /// <summary>
    /// Time.time when Start ran; every elapsed time that Win reports is Time.time minus this, in
    /// seconds.
    /// </summary>
    private float startTime;

    private int wordsFound = 0;

    /// <summary>
    /// Holds the coroutine that will clear the shown word, so UpdatePlayedWord can stop it before a
    /// newer word is displayed.
    /// </summary>
    private Coroutine currentPlayedWordCoroutine;
    /// <summary>
    /// Kept separately so a new info message restarts its own 1.5 second timer without touching the
    /// played-word timer.
    /// </summary>
    private Coroutine infoPopupCoroutine;

    private Coroutine autoplayer;

    private int adsShown = 0;

    /// <summary>
    /// Static, so the loaded state is shared by every instance and survives scene reloads; set by
    /// onInterstitialLoaded and reset by RequestMopubAd.
    /// </summary>
    private static bool mopubAdIsLoaded = false;

    /// <summary>
    /// Static flag that Start resets to false on every load.
    /// </summary>
    private static bool isAdClosedNowShowPopup = false;

    /// <summary>
    /// Plays every solution word by itself: for each word it takes matching letters from a fresh
    /// copy of the cake-letter pool, waits 0.25 s and submits the result. Each letter can be used
    /// once per word, so with the pool A,P,L,E the word APPLE yields A,P, logs the second P as not
    /// found, then L,E, and submits APLE.
    /// </summary>
    private IEnumerator autoplayword()
    {
        List<string> cakeLetterList = new List<string>();
        foreach(CakeLetter cakeLetter in cakeLetters.GetCakeLetterList())
        {
            cakeLetterList.Add(cakeLetter.letter);
        }

        foreach(string word in level.solution.Keys)
        {
            List<string> playThese = new List<string>();
            // Copied per word so letters removed while matching one word are available again for
            // the next.
            List<string> letterCopy = new List<string>(cakeLetterList);

            for(int i = 0; i < word.Length; i++)
            {
                if(letterCopy.Contains(word.Substring(i, 1)))
                {
                    playThese.Add(word.Substring(i, 1));
                    letterCopy.Remove(word.Substring(i, 1));
                }
                else
                {
                    Debug.Log("--AUTOBOT-- Not found: " + word.Substring(i, 1) + " - Stage " + level.number);
                }
            }
            // simulate time to play a word
            yield return new WaitForSeconds(0.25f);

            string playWord = string.Empty;
            foreach(string letter in playThese)
            {
                playWord += letter;
            }

            SubmitPlayedWord(playWord);
        }
    }

    // Use this for initialization
    void Start()
    {
        // Starts loading a full-screen ad at scene start, so one can be ready when DelayAndShowAd
        // later asks AdManager to show one.
        AdManager.instance.LoadFS();
        isAdClosedNowShowPopup = false;
        int lastLevelUnlocked = NewGameDataManager.GetLastLevel();
        // Stops the round from opening a level beyond what is unlocked: last unlocked 12 with
        // current 15 gives 12, while current 8 stays 8.
        levelNumber = Mathf.Min(lastLevelUnlocked, NewGameDataManager.CurrentLevelNumber);
        level = Level.LoadLevel(levelNumber);
        NewGameDataManager.CurrentPackNumber = NewGameDataManager.GetPackForLevel(levelNumber);

        print(levelNumber);

        // The board must be set up before GetNumberExtraWordsFound is read below, because that
        // count comes from the board.
        board.Setup(this, level);

        cakeLetters.Setup(this, level);

        titleText.text = LocalizationManager.instance.GetLocalizedValue("level_text") + " " + levelNumber;

        // Slides the cake up from y = -7.5 to y = -2.91 over one second, keeping its current x.
        Easer.Instance.Ease(Easings.Functions.CubicEaseInOut, cake.transform, new Vector2(cake.transform.localPosition.x, -7.5f), new Vector2(cake.transform.localPosition.x, -2.91f),1.0f, () => { });

        extraWordsPopup.SetActive(false);

        // Levels with no extra words hide the counter icon; otherwise it shows found over total,
        // for example 2/5.
        if (level.extraWords.Length == 0)
        {
            extraWordsIcon.SetActive(false);
        }
        else
        {
            extraWordsCountText.text = board.GetNumberExtraWordsFound().ToString() + "/" + level.extraWords.Length.ToString();
        }

        startTime = Time.time;

        // if this is the first play
        if(level.number == 1)
        {
            tutorial.Show();

        }
        // This is the FIRST item. Always show it.
        if (level.number == 4)
        {
            itemPanel.Show();
        }

        // The player has played past level 4, but we need to make sure they've
        // seen this tutorial.
        if(level.number > 4)
        {
            // Levels past 4 show the item panel only while the saved flag is still 0, so a player
            // who skipped level 4 still sees it once.
            if(PlayerPrefs.GetInt(ItemTeachingPanel.HasSeenPrefKey, 0) == 0)
            {
                itemPanel.Show();
            }
        }

        // display star for extra words completion
        if(board.GetNumberExtraWordsFound() == NewGameDataManager.GetMaxNumberExtraWords(level.number))
        {
            ExtraWordsStar.SetActive(true);
        }

        playedLettersText.text = string.Empty;

        UpdateDecorations();
    }

    /// <summary>
    /// Applies all four current decorations at once; the Update*Decoration methods below each apply
    /// one of them.
    /// </summary>
    public void UpdateDecorations()
    {
        backgroundCloth.sprite = DecorationsManager.GetCurrentBackground();

        cake.GetComponent<SpriteRenderer>().sprite = DecorationsManager.GetCurrentCake();

        cakeLetters.UpdateDecorations();
        cakeLetters.ChangeLineColor(DecorationsManager.GetCurrentLine());
    }

    public int GetLevelNumber()
    {
        return levelNumber;
    }

    public void UpdateCakeDecoration()
    {
        cake.GetComponent<SpriteRenderer>().sprite = DecorationsManager.GetCurrentCake();
    }

    public void UpdateBackgroundDecoration()
    {
        backgroundCloth.sprite = DecorationsManager.GetCurrentBackground();
    }
    public void UpdateLetterDecoration()
    {
        cakeLetters.UpdateDecorations();
    }
    public void UpdateLineDecoration()
    {
        cakeLetters.ChangeLineColor(DecorationsManager.GetCurrentLine());
    }

    public void ShowExtraWords()
    {
        SoundManager.Instance.PlayClick();
        // Toggles the popup and rebuilds its list only when opening it, because UpdateExtraWords
        // does nothing while the popup is inactive.
        if (extraWordsPopup.activeSelf)
        {
            extraWordsPopup.SetActive(false);
        }
        else
        {
            extraWordsPopup.SetActive(true);
            UpdateExtraWords();
        }
    }

    /// <summary>
    /// Rebuilds the list by destroying every existing row and instantiating one text row per extra
    /// word from the board. Unity's Destroy takes effect at the end of the frame, so the old rows
    /// are still present until then.
    /// </summary>
    private void UpdateExtraWords()
    {
        if(extraWordsPopup.activeSelf == true)
        {
            foreach (Transform t in extraWordsScrollContent)
            {
                Destroy(t.gameObject);
            }

            string[] extraWords = board.GetExtraWords();
            for (int i = 0; i < extraWords.Length; i++)
            {
                GameObject wordObj = Instantiate(extraWordsListText, extraWordsScrollContent);
                // Instantiated rows get their scale reset to 1 so they are not scaled by the
                // content parent.
                wordObj.transform.localScale = new Vector2(1.0f, 1.0f);

                Text wordText = wordObj.GetComponent<Text>();
                wordText.text = extraWords[i];
            }
        }
    }

    public void HideExtraWords()
    {
        SoundManager.Instance.PlayClick();
        extraWordsPopup.SetActive(false);
    }

    /// <summary>
    /// Plays the click-like sound first whatever the outcome. With at least 10 stars the board is
    /// asked for a hint, and the 10 stars and the hint count are charged only if the board reports
    /// that it gave one. With fewer stars the gem shop opens instead.
    /// </summary>
    public void GiveHint()
	{
        ValidWord.Play();
		if(NewGameDataManager.GetStars() >= 10)
		{
			if(board.GiveHint())
			{
                NewGameDataManager.UseStars(10);
                SessionManager.GetInstance().UseHint();
                hintsUsed++;
			}
		}
		else
		{
            //Show Gem Shop.
            gemShop.ShowStore();
		}
	}

    public void Shuffle()
    {
        cakeLetters.ShuffleLetters();
    }

    /// <summary>
    /// Stops any pending clear before showing the new word; otherwise an earlier 0.75 s timer could
    /// blank the word that was just played.
    /// </summary>
    public void UpdatePlayedWord(string word)
    {
        if (currentPlayedWordCoroutine != null)
        {
            StopCoroutine(currentPlayedWordCoroutine);
        }

        ShowPlayedWord(word);
    }

	/// <summary>
	/// Routes on the board's result code: -1 not a word, 0 already played, 1 new extra word, 2
	/// extra word already found, and any other value a newly solved word. Each branch starts the
	/// clear coroutine for its colour, and only new solution words advance the combo and the word
	/// counters.
	/// </summary>
	public void SubmitPlayedWord(string word)
    {
        // this is like submit, but only submits the word if it is valid. If invalid, play sound and clear letters (for now).
        
        infoPopup.gameObject.SetActive(false);

        UpdatePlayedWord(word);
        int wordResult = board.CheckWord(word);
        if(wordResult == -1) //wrong
        {
            currentPlayedWordCoroutine = StartCoroutine(WaitAndClearSelectedLettersWrong());
            // An empty submission still clears the display but stays silent.
            if (word.Length > 0)
            {
                InvalidWord.Play();
            }     
        }
        else if(wordResult == 0) // word was previously cleared
        {
            currentPlayedWordCoroutine = StartCoroutine(WaitAndClearSelectedLettersAlreadyPlayed());
            DuplicateWord.Play();
        }
        else if(wordResult == 1) //valid
        {
            ValidWord.Play();

            // update extra words
            extraWordsCountText.text = board.GetNumberExtraWordsFound().ToString() + "/" + level.extraWords.Length.ToString();
            // The counter text is refreshed before the spring effect so the animation shows the
            // new count.
            Easer.Instance.SpringScale(extraWordsCountText.gameObject, 10f);

            currentPlayedWordCoroutine = StartCoroutine(WaitAndClearSelectedLettersExtraWord());

            // update the extra words list
            UpdateExtraWords();

            // play a sound, then display a (dismissable) message like, congrats, you found all the extra words!

            if(board.GetNumberExtraWordsFound() == NewGameDataManager.GetMaxNumberExtraWords(level.number))
            {
                ExtraWordsStar.SetActive(true);
                ExtraWordsParticleSys.SetActive(true);
                ExtraWordsCheerSound.Play();
            }

            infoPopup.gameObject.SetActive(true);
            infoPopup.text = LocalizationManager.instance.GetLocalizedValue("found_extra_text");

            // Restarts the info popup timer so a second message within 1.5 s is not hidden early
            // by the first message's timer.
            if(infoPopupCoroutine != null)
            {
                StopCoroutine(infoPopupCoroutine);
            }

            infoPopupCoroutine = StartCoroutine(WaitAndClearInfoPopup());
        }
        else if(wordResult == 2) // already found extra word
        {
            DuplicateWord.Play();
            currentPlayedWordCoroutine = StartCoroutine(WaitAndClearSelectedLettersAlreadyPlayed());

            infoPopup.gameObject.SetActive(true);
            infoPopup.text = LocalizationManager.instance.GetLocalizedValue("already_found_extra_text");

            if (infoPopupCoroutine != null)
            {
                StopCoroutine(infoPopupCoroutine);
            }

            infoPopupCoroutine = StartCoroutine(WaitAndClearInfoPopup());
        }
        else
        {
            currentPlayedWordCoroutine = StartCoroutine(WaitAndClearSelectedLettersCorrect());

            combo.Solve();

            ValidWord.Play();

            wordsSinceLastAd++;
            wordsFound++;
        }
    }

    /// <summary>
    /// Waits half a second, then lets AdManager decide whether to show an ad; the counters change
    /// only when it reports that an ad was shown.
    /// </summary>
    private IEnumerator DelayAndShowAd()
    {
        yield return new WaitForSeconds(0.5f);
        if (AdManager.instance.ConditionalShowAndLoadFS())
        {
            adsShown++;
            wordsSinceLastAd = 0;
        }
    }

    private void ClearPlayedWord()
    {
        playedLettersText.text = string.Empty;
    }

    /// <summary>
    /// Each newly shown word is reset to the neutral grey and uppercased; the result coroutines
    /// then recolour it.
    /// </summary>
    private void ShowPlayedWord(string word)
    {
        ClearPlayedWord();
        playedLettersText.color = new Color(0.33f, 0.33f, 0.33f);
        playedLettersText.text = word.ToUpper();
    }

    /// <summary>
    /// Each WaitAndClear coroutine tints the shown word for its result, green here for a solved
    /// word, waits 0.75 s and then clears it.
    /// </summary>
    private IEnumerator WaitAndClearSelectedLettersCorrect()
    {
        SetPlayedWordColor(new Color(0.10980392f, 0.6862745f, 0.047058824f));

        yield return new WaitForSeconds(0.75f);

        ClearPlayedWord();
    }

    private IEnumerator WaitAndClearInfoPopup()
    {
        yield return new WaitForSeconds(1.5f);

        infoPopup.gameObject.SetActive(false);
    }

    private IEnumerator WaitAndClearSelectedLettersExtraWord()
    {
        SetPlayedWordColor(new Color(0.24705882f, 0.53333336f, 0.77254903f));
        yield return new WaitForSeconds(0.75f);

        ClearPlayedWord();
    }

    private IEnumerator WaitAndClearSelectedLettersAlreadyPlayed()
    {
        SetPlayedWordColor(new Color(0.9137255f, 0.6745098f, 0.3882353f));
        yield return new WaitForSeconds(0.75f);

        ClearPlayedWord();
    }

    private IEnumerator WaitAndClearSelectedLettersWrong()
    {
        SetPlayedWordColor(new Color(0.6862745f, 0.10980392f, 0.047058824f));
        yield return new WaitForSeconds(0.75f);

        ClearPlayedWord();
    }

    private void SetPlayedWordColor(Color c)
    {
        playedLettersText.color = c;
    }

    /// <summary>
    /// Order matters here: SolveLevel must run before ShowEndRoundPopup, which reads solveResult,
    /// and the combo is cancelled before the level is recorded as complete.
    /// </summary>
    public void Win()
	{
        playCount++;

        combo.Cancel();

        SessionManager.GetInstance().CompleteLevel();

        solveResult = NewGameDataManager.SolveLevel(levelNumber, level.solution.Count);

        // Analytics
        Dictionary<string, object> eventProperties;
        // Sends milestone events only for levels 1, 5, 10, 25, 50, 100, 200, 300 and 400, each
        // with hints, elapsed seconds and the current star total.
        if(levelNumber == 1)
        {
            string analyticsEventName = "WinLevel1";
            eventProperties = new Dictionary<string, object>();
            eventProperties.Add("hints", hintsUsed);
            eventProperties.Add("time", Time.time - startTime);
            eventProperties.Add("stars", NewGameDataManager.GetStars());
            Analytics.CustomEvent(analyticsEventName, eventProperties);
        }
        else if(levelNumber == 5)
        {
            string analyticsEventName = "WinLevel5";
            eventProperties = new Dictionary<string, object>();
            eventProperties.Add("hints", hintsUsed);
            eventProperties.Add("time", Time.time - startTime);
            eventProperties.Add("stars", NewGameDataManager.GetStars());
            Analytics.CustomEvent(analyticsEventName, eventProperties);
        }
        else if(levelNumber == 10)
        {
            string analyticsEventName = "WinLevel10";
            eventProperties = new Dictionary<string, object>();
            eventProperties.Add("hints", hintsUsed);
            eventProperties.Add("time", Time.time - startTime);
            eventProperties.Add("stars", NewGameDataManager.GetStars());
            Analytics.CustomEvent(analyticsEventName, eventProperties);
        }
        else if(levelNumber == 25)
        {
            string analyticsEventName = "WinLevel25";
            eventProperties = new Dictionary<string, object>();
            eventProperties.Add("hints", hintsUsed);
            eventProperties.Add("time", Time.time - startTime);
            eventProperties.Add("stars", NewGameDataManager.GetStars());
            Analytics.CustomEvent(analyticsEventName, eventProperties);
        }
        else if(levelNumber == 50)
        {
            string analyticsEventName = "WinLevel50";
            eventProperties = new Dictionary<string, object>();
            eventProperties.Add("hints", hintsUsed);
            eventProperties.Add("time", Time.time - startTime);
            eventProperties.Add("stars", NewGameDataManager.GetStars());
            Analytics.CustomEvent(analyticsEventName, eventProperties);
        }
        else if(levelNumber == 100)
        {
            string analyticsEventName = "WinLevel100";
            eventProperties = new Dictionary<string, object>();
            eventProperties.Add("hints", hintsUsed);
            eventProperties.Add("time", Time.time - startTime);
            eventProperties.Add("stars", NewGameDataManager.GetStars());
            Analytics.CustomEvent(analyticsEventName, eventProperties);
        }
        else if(levelNumber == 200)
        {
            string analyticsEventName = "WinLevel200";
            eventProperties = new Dictionary<string, object>();
            eventProperties.Add("hints", hintsUsed);
            eventProperties.Add("time", Time.time - startTime);
            eventProperties.Add("stars", NewGameDataManager.GetStars());
            Analytics.CustomEvent(analyticsEventName, eventProperties);
        }
        else if(levelNumber == 300)
        {
            string analyticsEventName = "WinLevel300";
            eventProperties = new Dictionary<string, object>();
            eventProperties.Add("hints", hintsUsed);
            eventProperties.Add("time", Time.time - startTime);
            eventProperties.Add("stars", NewGameDataManager.GetStars());
            Analytics.CustomEvent(analyticsEventName, eventProperties);
        }
        else if(levelNumber == 400)
        {
            string analyticsEventName = "WinLevel400";
            eventProperties = new Dictionary<string, object>();
            eventProperties.Add("hints", hintsUsed);
            eventProperties.Add("time", Time.time - startTime);
            eventProperties.Add("stars", NewGameDataManager.GetStars());
            Analytics.CustomEvent(analyticsEventName, eventProperties);
        }

        // Elapsed time is passed both as the Time parameter and as the value to sum.
        LogLevelCompletedEvent(Time.time - startTime, hintsUsed, levelNumber, Time.time - startTime);

        string analyticsConversionEventName = "Win";
        eventProperties = new Dictionary<string, object>();
        eventProperties.Add("level", levelNumber);
        eventProperties.Add("hints", hintsUsed);
        eventProperties.Add("time", Time.time - startTime);
        eventProperties.Add("cake", DecorationsManager.GetCurrentCakeId());
        eventProperties.Add("background", DecorationsManager.GetCurrentBackgroundId());
        eventProperties.Add("letters", DecorationsManager.GetCurrentLettersId());
        eventProperties.Add("line", DecorationsManager.GetCurrentLineId());
        eventProperties.Add("lang", LocalizationManager.instance.GetCurrentLanguage());
        Analytics.CustomEvent(analyticsConversionEventName, eventProperties);
        // GameAnalytics takes whole seconds, so the cast drops the fraction: 83.7 s is reported as
        // 83.
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, levelNumber.ToString(), (int)(Time.time - startTime));
        GameAnalytics.NewDesignEvent("Game played");

        ShowEndRoundPopup();
    }

    private void ShowEndRoundPopup()
    {
        // NEXTLEVEL opens the normal end panel; every other result opens the pack-completed panel.
        if (solveResult == NewGameDataManager.SolveResults.NEXTLEVEL)
        {
            endLevelController.Show();
        }
        else if(solveResult == NewGameDataManager.SolveResults.ENDPACK)
        {
            endLevelController.ShowPackCompleted();
        }
        else
        {
            endLevelController.ShowPackCompleted();
        }
    }

    /// <summary>
    /// Clears the loaded flag and subscribes before the request, so the load callback can set the
    /// flag when the ad arrives.
    /// </summary>
    public void RequestMopubAd()
    {
        mopubAdIsLoaded = false;
        MoPubManager.onInterstitialLoadedEvent += onInterstitialLoaded;
        MoPub.requestInterstitialAd("ANDROID_ID", string.Empty);
    }

    void onInterstitialLoaded(string adUnitId)
    {
        mopubAdIsLoaded = true;
        // Unsubscribes once loaded, so each RequestMopubAd call gets at most one callback and
        // handlers do not pile up.
        MoPubManager.onInterstitialLoadedEvent -= onInterstitialLoaded;
    }

    /// <summary>
    /// Does nothing until an interstitial has loaded.
    /// </summary>
    public void ShowMopubAd()
    {
        if (mopubAdIsLoaded)
        {
            MoPub.showInterstitialAd("ANDROID_ID");
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Polled every frame, so the free hint button appears or disappears as soon as the gem
        // shop's state changes.
        if(gemShop.HasFreeHint())
        {
            freeHintButton.SetActive(true);
        }
        else
        {
            freeHintButton.SetActive(false);
        }

    }

    public void LogLevelCompletedEvent(double time, int hints, int levelNumber, double valToSum)
    {
        var parameters = new Dictionary<string, object>();
        parameters["Time"] = time;
        parameters["Hints"] = hints;
        parameters["LevelNumber"] = levelNumber;
        // Sends the Facebook app event with valToSum as its numeric value and the time, hints and
        // level as parameters.
        FB.LogAppEvent("LevelCompleted", (float?)valToSum, parameters);
    }
}
