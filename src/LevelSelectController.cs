/*
 * Builds one button per level of the current pack under the scroll content and titles the page
 * with the pack name. It then scrolls so the button for the highest reached level is in view.
 * Start reads the pack and progress from NewGameDataManager, forces layout, and then calls
 * CenterOnItem.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LevelSelectController : MonoBehaviour
{
    public GameObject levelButtonPrefab;
    public RectTransform scrollContent;
    public TextMeshProUGUI packName;
    public ScrollRect sr;
    public RectTransform MaskTransform;

    private int packNumber;

    // Use this for initialization
    void Start()
    {
        packNumber = NewGameDataManager.CurrentPackNumber;
        int[] levelNumbers = NewGameDataManager.GetLevelNumbersForPack(packNumber);

        int totalUnlocked = NewGameDataManager.GetLevelNumber();
        RectTransform targetTransform = null;
        for (int index = 0; index < levelNumbers.Length; index++)
        {
            LevelButton levelButton = Instantiate(levelButtonPrefab, scrollContent).GetComponent<LevelButton>();
            // The second flag is true for levels numbered at or below totalUnlocked, and the third
            // only for levels strictly below it, so the button equal to totalUnlocked gets true
            // then false.
            levelButton.Setup(levelNumbers[index], levelNumbers[index] <= totalUnlocked, levelNumbers[index] <= (totalUnlocked - 1));
            // If several entries equal totalUnlocked, the last one becomes the scroll target; if
            // none do, no scrolling happens.
            if (levelNumbers[index] == totalUnlocked)
            {
                targetTransform = levelButton.GetComponent<RectTransform>();
            }
        }
        packName.text = NewGameDataManager.GetCurrentPack().name;

        // Forcing the layout pass now places the new buttons, so CenterOnItem reads their real
        // positions.
        Canvas.ForceUpdateCanvases();
        if(targetTransform != null)
        {
            CenterOnItem(targetTransform);
        }
        
    }

    public void CenterOnItem(RectTransform target)
    {
        Vector2 maskSize = MaskTransform.rect.size * 0.5f;
        Vector2 contentSize = scrollContent.rect.size;
        Vector3 v = scrollContent.InverseTransformPoint(target.position);

        v += new Vector3(target.rect.size.x, target.rect.size.y, 0) * 0.25f;

        Vector2 newNormalizedPosition = new Vector2(
                       Mathf.Clamp01((v.x) / (contentSize.x - maskSize.x)),
                       1 - Mathf.Clamp01((v.y) / (-(contentSize.y - maskSize.y)))
                   );
        Vector2 nPadding = new Vector2(
            maskSize.x / contentSize.x,
            maskSize.y / contentSize.y
        );
        newNormalizedPosition.x -= (1 - newNormalizedPosition.x) * nPadding.x;
        newNormalizedPosition.y += (newNormalizedPosition.y) * nPadding.y;
        newNormalizedPosition.x = Mathf.Clamp01(newNormalizedPosition.x);
        newNormalizedPosition.y = Mathf.Clamp01(newNormalizedPosition.y);

        sr.normalizedPosition = newNormalizedPosition;
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Back()
    {
        SoundManager.Instance.PlayClick();
        FadeTransition.FadeOut("PackSelect");
    }

}
