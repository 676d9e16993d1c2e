/*
 * Lays the level's letters on a circle as CakeLetter children and turns a pointer drag over them
 * into a word. Each frame Update hit-tests the pointer: a press on a letter starts a swipe, the
 * drag adds each letter not yet picked, and each pick redraws the line and sends the partial word
 * to play. Release submits the full word to play, then resets the letters, the selection and the
 * line.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level's letters laid on a circle over the cake. A swipe over them builds a word, drawn by the
/// line and sent to the PlayController on release.
/// </summary>
public class CakeLettersController : MonoBehaviour
{
    public CakeLetter cakeLetterPrefab;
    public LineRenderer line;
    public float radius = 1.5f;

    private PlayController play;
    /// <summary>
    /// Letters in level order; index i starts in slot i, and shuffling moves them without
    /// reordering this list.
    /// </summary>
    private List<CakeLetter> cakeLetters = new List<CakeLetter>();
    /// <summary>
    /// Letters in swipe order, each at most once; GetWord and the line both read this order.
    /// </summary>
    private List<CakeLetter> selectedLetters = new List<CakeLetter>();
    private bool isSwiping = false;

    public void Setup(PlayController play, Level level)
    {
        this.play = play;
        for (int i = 0; i < level.letters.Length; i++)
        {
            CakeLetter cakeLetter = Instantiate(cakeLetterPrefab, transform);
            cakeLetter.transform.localPosition = CirclePosition(i, level.letters.Length);
            cakeLetter.SetLetter(level.letters[i]);
            cakeLetters.Add(cakeLetter);
        }
        line.positionCount = 0;
    }

    /// <summary>
    /// Slot i of count on the circle, the first at the top, the rest clockwise.
    /// </summary>
    private Vector3 CirclePosition(int i, int count)
    {
        // Count 4 gives angles pi/2, 0, -pi/2 and -pi for i = 0..3, that is top, right, bottom and
        // left, so the slots go clockwise.
        float angle = Mathf.PI / 2 - 2 * Mathf.PI * i / count;
        return new Vector3(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius, 0);
    }

    void Update()
    {
        Vector3 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        if (Input.GetMouseButtonDown(0))
        {
            CakeLetter cakeLetter = LetterAt(point);
            if (cakeLetter != null)
            {
                isSwiping = true;
                Select(cakeLetter);
            }
        }
        else if (isSwiping && Input.GetMouseButton(0))
        {
            CakeLetter cakeLetter = LetterAt(point);
            if (cakeLetter != null && !selectedLetters.Contains(cakeLetter))
            {
                Select(cakeLetter);
            }
        }

        // Kept apart from the press and drag chain, since on the release frame the button is
        // neither newly down nor held.
        if (isSwiping && Input.GetMouseButtonUp(0))
        {
            isSwiping = false;
            // The word is read before the selection is cleared below, which would leave it empty.
            play.SubmitPlayedWord(GetWord());
            foreach (CakeLetter cakeLetter in cakeLetters)
            {
                cakeLetter.SetDefault();
            }
            selectedLetters.Clear();
            line.positionCount = 0;
        }
    }

    private CakeLetter LetterAt(Vector3 point)
    {
        foreach (CakeLetter cakeLetter in cakeLetters)
        {
            Vector3 position = cakeLetter.transform.position;
            float dx = position.x - point.x;
            float dy = position.y - point.y;
            // Hit radius 0.5 world units, compared squared; z is ignored, and the first letter in
            // list order within reach wins.
            if (dx * dx + dy * dy < 0.5f * 0.5f)
            {
                return cakeLetter;
            }
        }
        return null;
    }

    private void Select(CakeLetter cakeLetter)
    {
        selectedLetters.Add(cakeLetter);
        cakeLetter.SetSelected();
        line.positionCount = selectedLetters.Count;
        for (int i = 0; i < selectedLetters.Count; i++)
        {
            line.SetPosition(i, selectedLetters[i].transform.position);
        }
        play.UpdatePlayedWord(GetWord());
    }

    private string GetWord()
    {
        string word = string.Empty;
        foreach (CakeLetter cakeLetter in selectedLetters)
        {
            word += cakeLetter.letter;
        }
        return word;
    }

    public void UpdateDecorations()
    {
        foreach (CakeLetter cakeLetter in cakeLetters)
        {
            cakeLetter.UpdateDecoration();
        }
    }

    public void ChangeLineColor(Color c)
    {
        line.startColor = c;
        line.endColor = c;
    }

    public List<CakeLetter> GetCakeLetterList()
    {
        return cakeLetters;
    }

    /// <summary>
    /// Deals the circle's slots out again in a random order and moves each letter to its new slot.
    /// </summary>
    public void ShuffleLetters()
    {
        List<int> slots = new List<int>();
        for (int i = 0; i < cakeLetters.Count; i++)
        {
            // Inserting each index at a random place from 0 to Count builds a random order: for 3
            // letters, 0 at 0, then 1 at 0, then 2 at 1 gives slots 1, 2, 0.
            slots.Insert(Random.Range(0, slots.Count + 1), i);
        }
        for (int i = 0; i < cakeLetters.Count; i++)
        {
            cakeLetters[i].MoveTo(transform.position + CirclePosition(slots[i], cakeLetters.Count));
        }
    }
}
