/*
 * Shows an end-of-pack popup that slides between 500 units above centre and centre over 0.75 s:
 * Start hides it and parks it off screen, Show slides it in, and Next slides it back out before
 * hiding it and fading to pack selection.
 */
using UnityEngine;
using DG.Tweening;

public class EndPackController : MonoBehaviour
{
    public GameObject endPackGroup;
    public GameObject popupGroup;


    // Start is called before the first frame update
    void Start()
    {
        endPackGroup.SetActive(false);
        popupGroup.transform.localPosition = new Vector2(0f, 500f);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Show()
    {
        endPackGroup.gameObject.SetActive(true);
        Easer.Instance.Ease(Easings.Functions.BackEaseInOut, popupGroup.transform, new Vector2(0f, 500f), new Vector2(0f, 0f), .75f, null);
    }

    public void Next()
    {
        Easer.Instance.Ease(Easings.Functions.BackEaseInOut, popupGroup.transform, new Vector2(0f, 0f), new Vector2(0f, 500f), .75f,
        () => 
        {
            endPackGroup.SetActive(false);
            FadeTransition.FadeOut("PackSelect");
        });
    }
}
