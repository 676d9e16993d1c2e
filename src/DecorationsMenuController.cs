/*
 * Drives the decorations popup: it slides the popup in and out with Easer and fills a scroll list
 * with one DecorationButton per item of the chosen kind. Each Show* method clears the old buttons,
 * scrolls to the top, builds buttons from DecorationsManager.GetDecorationsSorted, sets a
 * localized title and highlights the matching tab. The static selectedType keeps the last tab, so
 * Show reopens it. Closing clears the new markers, and the Update*InPlayScene methods forward
 * refreshes to a PlayController when one is assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class DecorationsMenuController : MonoBehaviour {
    public GameObject menuGroup;
    public GameObject popup;
    public PlayController playController;
    public RectTransform scrollContent;
    public DecorationButton decorationButtonPrefab;
    public Text titleText;
    public GemShopController shop;

    public Button cakeButton;
    public Button backgroundButton;
    public Button letterButton;
    public Button lineButton;

    public Sprite buttonSprite;
    public Sprite buttonSpriteSelected;

    /// <summary>
    /// One-shot flag: set before Start runs to open the menu at once; Start resets it.
    /// </summary>
    public static bool showOnPlayStart;

    public ScrollRect scrollRect;
    public static DecorationsManager.DecorationType selectedType = DecorationsManager.DecorationType.BACKGROUND;

    /// <summary>
    /// Buttons now in the scroll list; ClearItems destroys and empties it, so it holds only the
    /// current tab.
    /// </summary>
    private List<DecorationButton> decorationButtons = new List<DecorationButton>();

    public GameObject newLabel;

    public ItemTeachingPanel itemPanel;

    // Use this for initialization
    void Start () {
		if (showOnPlayStart) {
            Show();
        } else {
            menuGroup.SetActive (false);
        }
        showOnPlayStart = false;

        // The label reflects unseen unlocks, since Hide runs ClearNew.
        if (DecorationsManager.HasNew()) {
            newLabel.SetActive(true);
        } else {
            newLabel.SetActive(false);
        }
	}

    public void SetNew() {
        newLabel.SetActive(true);
    }

    public void ClearSelectedDecoration() {
        foreach (var button in decorationButtons)
        {
            button.SetDefault();
        }
    }

    public void UpdatePlayScene() {
        // Null-guarded so the menu works with no PlayController assigned; the other forwarders do
        // the same.
        if (playController != null) {
            playController.UpdateDecorations();
        }
    }

    public void UpdateCakeInPlayScene() {
        if (playController != null)
        {
            playController.UpdateCakeDecoration();
        }
    }

    public void UpdateBackgroundInPlayScene() {
        if (playController != null)
        {
            playController.UpdateBackgroundDecoration();
        }
    }

    public void UpdateLettersInPlayScene() {
        if (playController != null)
        {
            playController.UpdateLetterDecoration();
        }
    }
    public void UpdateLineInPlayScene() {
        if (playController != null) {
            playController.UpdateLineDecoration();
        }
    }

    public void ShowStore() {
        shop.ShowStore();
    }

    public void ShowBackgrounds() {
        SoundManager.Instance.PlayClick();
        selectedType = DecorationsManager.DecorationType.BACKGROUND;
        ClearItems();
        // (0, 1) is the top of the normalized scroll range, so each tab opens at its start.
        scrollRect.normalizedPosition = new Vector2(0, 1);

        var decos = DecorationsManager.GetDecorationsSorted(DecorationsManager.DecorationType.BACKGROUND);

        CreateButtons(decos);
        
        titleText.text = LocalizationManager.instance.GetLocalizedValue("items_select_cloth");
        UpdateNavbar();
    }

    public void ShowCakes() {
        SoundManager.Instance.PlayClick();
        ClearItems();
        scrollRect.normalizedPosition = new Vector2(0, 1);

        selectedType = DecorationsManager.DecorationType.CAKE;

        var decos = DecorationsManager.GetDecorationsSorted(DecorationsManager.DecorationType.CAKE);

        CreateButtons(decos);

        titleText.text = LocalizationManager.instance.GetLocalizedValue("items_select_cake");
        UpdateNavbar();
    }

    public void ShowLetters() {
        SoundManager.Instance.PlayClick();
        ClearItems();
        scrollRect.normalizedPosition = new Vector2(0, 1);

        selectedType = DecorationsManager.DecorationType.LETTER;

        var decos = DecorationsManager.GetDecorationsSorted(DecorationsManager.DecorationType.LETTER);

        CreateButtons(decos);

        titleText.text = LocalizationManager.instance.GetLocalizedValue("items_select_letter");
        UpdateNavbar();
    } 

    public void ShowLines() {
        SoundManager.Instance.PlayClick();
        ClearItems();
        scrollRect.normalizedPosition = new Vector2(0, 1);

        selectedType = DecorationsManager.DecorationType.LINE;

        var decos = DecorationsManager.GetDecorationsSorted(DecorationsManager.DecorationType.LINE);

        CreateButtons(decos);

        titleText.text = LocalizationManager.instance.GetLocalizedValue("items_select_line");
        UpdateNavbar();
    }

    /// <summary>
    /// All four tabs are reset before one is highlighted, so only the tab for selectedType shows
    /// the selected sprite.
    /// </summary>
    public void UpdateNavbar()
    {
        cakeButton.image.sprite = buttonSprite;
        letterButton.image.sprite = buttonSprite;
        backgroundButton.image.sprite = buttonSprite;
        lineButton.image.sprite = buttonSprite;
        switch (selectedType)
        {
            case DecorationsManager.DecorationType.BACKGROUND:
                backgroundButton.image.sprite = buttonSpriteSelected; break;
            case DecorationsManager.DecorationType.LINE:
                lineButton.image.sprite = buttonSpriteSelected; break;
            case DecorationsManager.DecorationType.LETTER:
                letterButton.image.sprite = buttonSpriteSelected; break;
            case DecorationsManager.DecorationType.CAKE:
                cakeButton.image.sprite = buttonSpriteSelected; break;
            default:
                break;
        }
    }

    public void CreateButtons(List<DecorationsManager.DecorationItem> items)
    {
        foreach (var item in items)
        {
            CreateButton(item);
        }
    }

    public void CreateButton(DecorationsManager.DecorationItem item)
    {
        var go = Instantiate(decorationButtonPrefab.gameObject, scrollContent);
        var decoButton = go.GetComponent<DecorationButton>();

        //reset scale after Instantiate
        decoButton.transform.localScale = new Vector2(1, 1);

        // Id and type are assigned before SetActive(true), so they are already set when an
        // inactive copy is enabled.
        decoButton.id = item.id;
        decoButton.decorationType = item.type;

        decoButton.gameObject.SetActive(true);

        decorationButtons.Add(decoButton);
    }

    public void ClearItems()
    {
        foreach (var button in decorationButtons)
        {
            // Destroy is deferred to the end of the frame, but the list is emptied now so newly
            // created buttons are tracked on their own.
            Destroy(button.gameObject);
        }

        decorationButtons.Clear();
    }

    /// <summary>
    /// Slides the popup from 600 units above to rest over 0.75 s and rebuilds the list for the
    /// remembered tab.
    /// </summary>
    public void Show() {
        itemPanel.Hide();

        menuGroup.SetActive(true);
        newLabel.SetActive(false);

        Easer.Instance.Ease(Easings.Functions.BackEaseInOut, popup.transform, new Vector2(0, 600), new Vector2(0, 0), 0.75f);

        switch (selectedType)
        {
            case DecorationsManager.DecorationType.BACKGROUND:
                ShowBackgrounds(); break;
            case DecorationsManager.DecorationType.LINE:
                ShowLines(); break;
            case DecorationsManager.DecorationType.CAKE:
                ShowCakes(); break;
            case DecorationsManager.DecorationType.LETTER:
                ShowLetters(); break;
            default:
                ShowBackgrounds(); break;
        }
    }

    public void Hide()
    {
        // ClearNew also saves, so new markers are gone for good; menuGroup is deactivated only in
        // the ease callback so the slide-out stays visible.
        DecorationsManager.ClearNew();
        SoundManager.Instance.PlayClick();

        Easer.Instance.Ease(Easings.Functions.BackEaseInOut, popup.transform, new Vector2(0, 0), new Vector2(0, 600), 0.75f, () =>
        {
            menuGroup.SetActive(false);
        });
    }

    // Update is called once per frame
    void Update () {
    }
}
