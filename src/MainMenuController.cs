using UnityEngine;

public class MainMenuController : MonoBehaviour
{
    public LootBoxMenuController lootBoxMenu;

    void Start()
    {
        // The daily gift opens at most once a calendar day.
        if (LootBoxController.CheckFreeGift())
        {
            lootBoxMenu.ShowDaily();
        }
    }

    public void Play()
    {
        SoundManager.Instance.PlayClick();
        FadeTransition.FadeOut("PackSelect");
    }
}
