/*
 * Builds the pack selection screen with one PackButton per pack in array order, then scrolls the
 * list so the last unlocked pack is in view. The layout is forced to update before centering so
 * content and button rects have their final sizes. CenterOnItem turns the target's position into a
 * ScrollRect normalized position.
 */
using UnityEngine;
using UnityEngine.UI;

public class PackSelectController : MonoBehaviour
{
    public GameObject packButtonPrefab;
    public RectTransform scrollContent;
    public ScrollRect sr;
    public RectTransform MaskTransform;

    // Use this for initialization
    void Start()
    {
        NewGameDataManager.Pack[] packs = NewGameDataManager.GetPacks();
        RectTransform targetTransform = null;
        // Counts from 1 because GetPack and the unlock checks take pack numbers. targetTransform
        // ends on the last unlocked pack, since each later unlocked pack overwrites it.
        for (int i = 1; i <= packs.Length; i++)
        {
            NewGameDataManager.Pack pack = NewGameDataManager.GetPack(i);
            GameObject obj = Instantiate(packButtonPrefab, scrollContent);
            PackButton button = obj.GetComponent<PackButton>();
            bool unlocked = NewGameDataManager.IsPackUnlocked(i);
            button.Setup(pack.name, i, pack.numberLetters, unlocked, NewGameDataManager.IsPackCompleted(i));
            if (unlocked)
            {
                targetTransform = button.GetComponent<RectTransform>();
            }
        }
        // Without this the new buttons have no layout yet, and the centering math would read
        // zero-sized rects.
        Canvas.ForceUpdateCanvases();

        if (targetTransform != null)
        {
            CenterOnItem(targetTransform);
        }
    }

    /// <summary>
    /// Moves the target's position into content space and nudges it by a quarter of the target's
    /// size. It then divides by the scrollable extent (content size minus half the mask) and clamps
    /// to 0–1. The y axis is negated and flipped, because content runs downward while a vertical
    /// normalized position of 1 means the top.
    /// </summary>
    public void CenterOnItem(RectTransform target)
    {
        Vector2 maskSize = MaskTransform.rect.size * 0.5f;
        Vector2 contentSize = scrollContent.rect.size;

        Vector3 pos = scrollContent.InverseTransformPoint(target.position);
        pos += new Vector3(target.rect.size.x, target.rect.size.y, 0) * 0.25f;
        Vector2 relativePos = new Vector2(
            Mathf.Clamp01(pos.x / (contentSize.x - maskSize.x)),
            1 - Mathf.Clamp01(pos.y / -(contentSize.y - maskSize.y))
        );
        Vector2 sizeRelativeToContent = new Vector2(maskSize.x / contentSize.x, maskSize.y / contentSize.y);

        // Skews the position by the mask-to-content ratio and clamps again, so the result stays a
        // valid normalized position.
        relativePos.x -= (1 - relativePos.x) * sizeRelativeToContent.x;
        relativePos.y += relativePos.y * sizeRelativeToContent.y;

        relativePos.x = Mathf.Clamp01(relativePos.x);
        relativePos.y = Mathf.Clamp01(relativePos.y);

        sr.normalizedPosition = relativePos;
    }

    /// <summary>
    /// Returns to the main menu with the same click sound and fade as a pack selection.
    /// </summary>
    public void Back()
    {
        SoundManager.Instance.PlayClick();
        FadeTransition.FadeOut("MainMenu");
    }

    // Update is called once per frame
    void Update()
    {

    }
}
