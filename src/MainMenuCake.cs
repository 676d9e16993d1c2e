/*
 * Plays the main-menu intro for the cake. Start shows the current cake sprite and hides both
 * titles at near-zero scale, using Invoke to spring them in at 1.1s and 1.2s. A DOTween sequence
 * drops and bounces the cake, turns on the title shine and, one second later, tries to start the
 * looping star particles. KillStarAnimation turns off the particles and clears
 * shouldAutoStartStars, so if it runs before that callback the stars stay off. OnDestroy stops any
 * coroutine still held in the two coroutine fields.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class MainMenuCake : MonoBehaviour
{
    public GameObject title;
    public GameObject title2;
    public GameObject starParticles;

    public GameObject loopingStarParticlesTop;
    public GameObject loopingStarParticlesBottom;
    public GameObject titleAnimation;

    public GameObject[] excitingBits;

    public Image cakeImg;

    /// <summary>
    /// Cleared by KillStarAnimation; StartStarAnimation checks it so a delayed start does nothing
    /// once the stars were killed.
    /// </summary>
    bool shouldAutoStartStars = true;

    Coroutine moveCoroutine;
    Coroutine springCoroutine;

    void Start()
    {
        cakeImg.sprite = DecorationsManager.GetCurrentCake();

        starParticles.SetActive(false);

        title.transform.localScale = new Vector2(.01f, .01f);

        title.SetActive(false);
        title2.transform.localScale = new Vector2(.01f, .01f);
        title2.SetActive(false);
        Invoke("SpringTitle", 1.1f);
        Invoke("SpringTitle2", 1.2f);

        Sequence mySequence = DOTween.Sequence();

        // Moves to local Y 90 over 0.6s, dips to 85, rises to 115 and settles at 90, ending at
        // 1.0s; the shine then starts at 1.0s and the stars at 2.0s.
        mySequence.Append(transform.DOLocalMoveY(90f, 0.6f, false).SetEase(Ease.InQuad));
        mySequence.Append(transform.DOLocalMoveY(85f, 0.1f, false).SetEase(Ease.InOutQuad));
        mySequence.Append(transform.DOLocalMoveY(115f, 0.2f, false).SetEase(Ease.InOutQuad));
        mySequence.Append(transform.DOLocalMoveY(90f, 0.1f, false).SetEase(Ease.InQuad));
        mySequence.AppendCallback(()=> 
        {
            StartTitleShine();
        });
        mySequence.AppendInterval(1f);
        mySequence.AppendCallback(()=> 
        {
            StartStarAnimation();
        });

        // The squash starts at 0.5s, just before the 0.6s landing, and the chain goes 0.8, 1.1,
        // 0.9, 1 over 0.5s in all.
        mySequence.Insert(.5f, transform.DOScaleY(.8f, .2f).SetEase(Ease.OutQuad).OnComplete(()=> {
            transform.DOScaleY(1.1f, .1f).SetEase(Ease.Linear).OnComplete(()=> {
                transform.DOScaleY(.9f, .1f).SetEase(Ease.OutQuad).OnComplete(()=> {
                    transform.DOScaleY(1f, .1f).SetEase(Ease.InQuad);
                });
            });

        }));
    }

    public void StartTitleShine()
    {
        titleAnimation.SetActive(true);
    }

    public void KillStarAnimation()
    {
        loopingStarParticlesBottom.SetActive(false);
        loopingStarParticlesTop.SetActive(false);
        starParticles.SetActive(false);

        shouldAutoStartStars = false;
    }

    public void StartStarAnimation()
    {
        print(shouldAutoStartStars);
        if(!shouldAutoStartStars) return;

        loopingStarParticlesTop.SetActive(true);
        loopingStarParticlesBottom.SetActive(true);
    }

    private void SpringTitle()
    {
        title.SetActive(true);
        // Scales from .001 to full size over 1s with an elastic overshoot; the excitingBits
        // objects appear together with the first title.
        springCoroutine = Easer.Instance.Scale(Easings.Functions.ElasticEaseOut, title.transform, new Vector2(.001f, .001f), new Vector2(1f, 1f), 1f, () => { });

        foreach(GameObject obj in excitingBits)
        {
            obj.SetActive(true);
        }       
    }

    private void SpringTitle2()
    {
        title2.SetActive(true);
        // This overwrites springCoroutine, so after both springs only the second title's coroutine
        // is held for OnDestroy.
        springCoroutine = Easer.Instance.Scale(Easings.Functions.ElasticEaseOut, title2.transform, new Vector2(.001f, .001f), new Vector2(1f, 1f), 1f, () => { });

    }

    void PlaySoundManagerWoosh()
    {
        SoundManager.Instance.PlayWoosh();
    }

    void OnDestroy()
    {
        if(moveCoroutine != null) StopCoroutine(moveCoroutine);
        if(springCoroutine != null) StopCoroutine(springCoroutine);
    }
}
