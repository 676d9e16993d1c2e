/*
 * Shows one decoration as a menu item and handles taps on it. Start looks the item up by id, so id
 * must be set by then. UpdateDisplay then shows the price for a locked item, or the selected mark
 * when its id is the current one for its decorationType. A tap applies an unlocked item and has
 * the menu refresh the play scene and clear the other marks. A locked one is bought when the stars
 * cover its price, and otherwise the store opens.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One item in the decorations menu. The menu sets id and decorationType after instantiating, so
/// the display is filled in Start.
/// </summary>
public class DecorationButton : MonoBehaviour
{
    public string id;
    public DecorationsManager.DecorationType decorationType;

    public Image icon;
    public Text nameText;
    public Text priceText;
    public GameObject selectedMark;

    public DecorationsMenuController decorationsMenu;

    private DecorationsManager.DecorationItem item;

    void Start()
    {
        // Fetched once; the display later reads item.unlocked from this same object.
        item = DecorationsManager.GetDecorationItem(id);
        icon.sprite = item.GetIcon();
        nameText.text = LocalizationManager.instance.GetLocalizedValue(id);
        UpdateDisplay();
    }

    void UpdateDisplay()
    {
        if (item.unlocked)
        {
            priceText.gameObject.SetActive(false);
            selectedMark.SetActive(id == GetCurrentId());
        }
        else
        {
            priceText.gameObject.SetActive(true);
            priceText.text = item.price.ToString();
            selectedMark.SetActive(false);
        }
    }

    string GetCurrentId()
    {
        switch (decorationType)
        {
            case DecorationsManager.DecorationType.CAKE:
                return DecorationsManager.GetCurrentCakeId();
            case DecorationsManager.DecorationType.BACKGROUND:
                return DecorationsManager.GetCurrentBackgroundId();
            case DecorationsManager.DecorationType.LETTER:
                return DecorationsManager.GetCurrentLettersId();
            default:
                // LINE, and any value not named above, falls through to the line id.
                return DecorationsManager.GetCurrentLineId();
        }
    }

    /// <summary>
    /// Clears only the mark, leaving the price text as it is.
    /// </summary>
    public void SetDefault()
    {
        selectedMark.SetActive(false);
    }

    public void Select()
    {
        SoundManager.Instance.PlayClick();

        if (item.unlocked)
        {
            switch (decorationType)
            {
                case DecorationsManager.DecorationType.CAKE:
                    DecorationsManager.SetCake(id);
                    decorationsMenu.UpdateCakeInPlayScene();
                    break;
                case DecorationsManager.DecorationType.BACKGROUND:
                    DecorationsManager.SetBackground(id);
                    decorationsMenu.UpdateBackgroundInPlayScene();
                    break;
                case DecorationsManager.DecorationType.LETTER:
                    DecorationsManager.SetLetters(id);
                    decorationsMenu.UpdateLettersInPlayScene();
                    break;
                case DecorationsManager.DecorationType.LINE:
                    DecorationsManager.SetLine(id);
                    decorationsMenu.UpdateLineInPlayScene();
                    break;
            }

            // Every mark is cleared first, so only this item shows as selected.
            decorationsMenu.ClearSelectedDecoration();
            selectedMark.SetActive(true);
        }
        else if (NewGameDataManager.GetStars() >= item.price)
        {
            // Stars are spent before the unlock, and a price equal to the stars held is enough;
            // the bought item is not applied or marked, so a second tap is needed to use it.
            NewGameDataManager.UseStars(item.price);
            DecorationsManager.UnlockItem(id);
            UpdateDisplay();
        }
        else
        {
            decorationsMenu.ShowStore();
        }
    }
}
