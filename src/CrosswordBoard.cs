using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level's crossword: one cell per grid letter, revealed as words are found or hinted. Judges
/// played words and keeps the found extra words.
/// </summary>
public class CrosswordBoard : MonoBehaviour
{
    private PlayController play;
    private Level level;
    // The revealed letter of each cell, "" while hidden; this is what SetGrid saves.
    private string[,] revealedGrid;
    private TextMesh[,] cells;
    private List<string> foundExtraWords;
    private bool won = false;

    public void Setup(PlayController play, Level level)
    {
        this.play = play;
        this.level = level;
        int rows = level.grid.GetLength(0);
        int cols = level.grid.GetLength(1);
        revealedGrid = new string[rows, cols];
        cells = new TextMesh[rows, cols];
        string[,] savedGrid = NewGameDataManager.GetGrid(level.number);

        for (int row = 0; row < rows; row++)
        {
            for (int col = 0; col < cols; col++)
            {
                revealedGrid[row, col] = string.Empty;
                if (string.IsNullOrEmpty(level.grid[row, col]))
                {
                    continue;
                }

                GameObject cell = new GameObject(row + "," + col);
                cell.transform.parent = transform;
                cell.transform.localPosition = new Vector3(col, -row, 0);
                cells[row, col] = cell.AddComponent<TextMesh>();
                cells[row, col].text = string.Empty;

                if (savedGrid != null && row < savedGrid.GetLength(0) && col < savedGrid.GetLength(1) && !string.IsNullOrEmpty(savedGrid[row, col]))
                {
                    Reveal(row, col);
                }
            }
        }

        foundExtraWords = new List<string>(NewGameDataManager.GetFoundExtraWords(level.number));
    }

    /// <summary>
    /// -1 not a word, 0 grid word already found, 1 new extra word, 2 extra word found before, 3 new
    /// grid word.
    /// </summary>
    public int CheckWord(string word)
    {
        if (string.IsNullOrEmpty(word))
        {
            return -1;
        }
        word = word.ToUpper();

        foreach (KeyValuePair<string, int[]> entry in level.solution)
        {
            if (entry.Key.ToUpper() == word)
            {
                if (IsFound(entry.Key, entry.Value))
                {
                    return 0;
                }
                for (int i = 0; i < entry.Key.Length; i++)
                {
                    Reveal(CellRow(entry.Value, i), CellCol(entry.Value, i));
                }
                SaveOrWin();
                return 3;
            }
        }

        foreach (string extraWord in level.extraWords)
        {
            if (extraWord.ToUpper() == word)
            {
                if (foundExtraWords.Contains(extraWord))
                {
                    return 2;
                }
                foundExtraWords.Add(extraWord);
                NewGameDataManager.SetFoundExtraWords(level.number, foundExtraWords);
                return 1;
            }
        }
        return -1;
    }

    /// <summary>
    /// Reveals the first hidden letter of the first unfinished word, in solution order.
    /// </summary>
    public bool GiveHint()
    {
        foreach (KeyValuePair<string, int[]> entry in level.solution)
        {
            for (int i = 0; i < entry.Key.Length; i++)
            {
                int row = CellRow(entry.Value, i);
                int col = CellCol(entry.Value, i);
                if (revealedGrid[row, col] == string.Empty)
                {
                    Reveal(row, col);
                    SaveOrWin();
                    return true;
                }
            }
        }
        return false;
    }

    public int GetNumberExtraWordsFound()
    {
        return foundExtraWords.Count;
    }

    public string[] GetExtraWords()
    {
        return foundExtraWords.ToArray();
    }

    private static int CellRow(int[] start, int i)
    {
        return start[0] + (start[2] == 1 ? i : 0);
    }

    private static int CellCol(int[] start, int i)
    {
        return start[1] + (start[2] == 0 ? i : 0);
    }

    private void Reveal(int row, int col)
    {
        revealedGrid[row, col] = level.grid[row, col];
        cells[row, col].text = level.grid[row, col];
    }

    private bool IsFound(string word, int[] start)
    {
        for (int i = 0; i < word.Length; i++)
        {
            if (revealedGrid[CellRow(start, i), CellCol(start, i)] == string.Empty)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Saves the progress, or wins once when every grid word is found. A finished grid is not
    /// saved, so replaying a level does not open it already solved.
    /// </summary>
    private void SaveOrWin()
    {
        foreach (KeyValuePair<string, int[]> entry in level.solution)
        {
            if (!IsFound(entry.Key, entry.Value))
            {
                NewGameDataManager.SetGrid(level.number, revealedGrid);
                return;
            }
        }
        if (!won)
        {
            won = true;
            play.Win();
        }
    }
}
