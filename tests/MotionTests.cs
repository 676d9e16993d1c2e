using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The decorative motion, driven by the engine stand-in's frame loop.</summary>
public class MotionTests
{
    [Fact]
    public void RotateTurnsItsObject()
    {
        GameObject star = new GameObject("star");
        star.AddComponent<Rotate>();
        // Run(1f) is 30 frames, and the first Step runs Start and then Update for the new
        // component, so Update runs 30 times with deltaTime 1/30. The last argument compares to
        // one decimal place.
        EngineLoop.Run(1f);
        Assert.Equal(55.0, star.transform.localRotation.eulerAngles.z, 1);
    }

    [Fact]
    public void EaserReachesItsEndValuesAndCallsBack()
    {
        Easer easer = new GameObject("Easer").AddComponent<Easer>();
        Transform piece = new GameObject("piece").transform;
        int calls = 0;
        easer.Ease(Easings.Functions.CubicEaseInOut, piece, Vector2.zero, new Vector2(10, 5), 0.5f, () => calls++);
        easer.Scale(Easings.Functions.BackEaseOut, piece, new Vector2(1, 1), new Vector2(2, 3), 0.5f, () => calls++);
        // 0.3 s is 9 frames, so both half-second tweens are still under way: the position lies
        // strictly between its ends and neither callback has fired.
        EngineLoop.Run(0.3f);
        Assert.InRange(piece.localPosition.x, 0.1f, 9.9f);
        Assert.Equal(0, calls);
        // Nine more frames make 0.6 s, past the 0.5 s duration, so both tweens end exactly on
        // their targets and each callback has run once.
        EngineLoop.Run(0.3f);
        Assert.Equal((10f, 5f, 2f, 3f), (piece.localPosition.x, piece.localPosition.y, piece.localScale.x, piece.localScale.y));
        Assert.Equal(2, calls);
    }

    [Fact]
    public void CakeLetterArrivesAfterHalfASecond()
    {
        CakeLetter letter = new GameObject("letter").AddComponent<CakeLetter>();
        letter.MoveTo(new Vector3(3, 4, 0));
        // 0.4 s (12 frames) is short of the half second; the 0.2 s below brings the total to 18
        // frames, 0.6 s.
        EngineLoop.Run(0.4f);
        Assert.NotEqual(3f, letter.transform.position.x);
        EngineLoop.Run(0.2f);
        Assert.Equal((3f, 4f), (letter.transform.position.x, letter.transform.position.y));
        Assert.Null(letter.moveCoroutine);
    }

    [Fact]
    public void BurstMovesToItsTargetThenDestroysItself()
    {
        GameObject bit = new GameObject("bit");
        Image image = bit.AddComponent<Image>();
        // Images with no material of their own share the default one.
        Image other = new GameObject("other").AddComponent<Image>();
        image.material = other.material;
        ExcitingBurstMoveAnimation burst = bit.AddComponent<ExcitingBurstMoveAnimation>();
        burst.target = new Vector3(50, -20, 0);
        burst.duration = 0.5f;
        burst.type = Ease.OutQuad;
        burst.fades = true;
        // At 0.6 s the half-second move is over. The image's own colour has faded, the shared
        // material keeps full alpha, and the object still exists until some frame within the next
        // 0.3 s.
        EngineLoop.Run(0.6f);
        Assert.Equal((50f, -20f), (bit.transform.localPosition.x, bit.transform.localPosition.y));
        Assert.Equal((0f, 1f), (image.color.a, other.material.color.a));
        Assert.True(bit != null);
        EngineLoop.Run(0.3f);
        Assert.True(bit == null);
    }

    [Fact]
    public void BouncerSquashesAfterItsWait()
    {
        GameObject cake = new GameObject("cake");
        cake.AddComponent<Bouncer>();
        // 10.9 s is 327 frames, still before the squash; the 0.2 s after it (6 frames) is enough
        // for the squash to show.
        EngineLoop.Run(10.9f);
        Assert.Equal((0f, 1f), (cake.transform.localPosition.y, cake.transform.localScale.y));
        EngineLoop.Run(0.2f);
        Assert.True(cake.transform.localPosition.y < -5 && cake.transform.localScale.y < 0.8f);
        // Destroying the cake and taking one frame removes it from the static object list, so its
        // Update doesn't run in later tests' frames.
        Object.Destroy(cake);
        EngineLoop.Step();
    }

    [Fact]
    public void MainMenuCakeDropsAndSpringsItsTitlesIn()
    {
        Game.Fresh();
        DecorationsManager.Load();
        new GameObject("Easer").AddComponent<Easer>();
        GameObject cake = new GameObject("cake");
        cake.transform.localPosition = new Vector3(0, 600, 0);
        MainMenuCake intro = cake.AddComponent<MainMenuCake>();
        intro.title = new GameObject("title");
        intro.title2 = new GameObject("title2");
        intro.starParticles = new GameObject("stars");
        intro.loopingStarParticlesTop = new GameObject("top");
        intro.loopingStarParticlesBottom = new GameObject("bottom");
        intro.titleAnimation = new GameObject("shine");
        intro.excitingBits = new[] { new GameObject("bit") };
        foreach (GameObject off in new[] { intro.loopingStarParticlesTop, intro.titleAnimation, intro.excitingBits[0] }) off.SetActive(false);
        intro.cakeImg = new GameObject("cakeImg").AddComponent<Image>();
        // One frame runs Start, which has already set the cake image and hidden the titles and
        // stars.
        EngineLoop.Step();
        Assert.Equal("Cakes/" + DecorationsManager.GetCurrentCakeId(), intro.cakeImg.sprite.name);
        Assert.False(intro.title.activeSelf || intro.starParticles.activeSelf);
        // 75 more frames bring the drop and the springing titles to their exact end values and
        // switch the hidden pieces on.
        EngineLoop.Run(2.5f);
        Assert.Equal(90f, cake.transform.localPosition.y);
        foreach (GameObject title in new[] { intro.title, intro.title2 })
        {
            Assert.True(title.activeSelf);
            Assert.Equal(1f, title.transform.localScale.x);
        }
        Assert.True(intro.titleAnimation.activeSelf && intro.loopingStarParticlesTop.activeSelf && intro.excitingBits[0].activeSelf);
    }
}
