using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Counts grid words found within comboTime of each other and shows "xN" from the second one.
/// </summary>
public class ComboController : MonoBehaviour
{
    private const float comboTime = 3f;

    public Text comboText;

    private int count = 0;
    private float lastSolveTime;

    void Start()
    {
        comboText.gameObject.SetActive(false);
    }

    public void Solve()
    {
        // Update may not have run yet this frame to end an expired combo.
        if (Time.time - lastSolveTime > comboTime)
        {
            count = 0;
        }
        count++;
        lastSolveTime = Time.time;
        if (count >= 2)
        {
            comboText.text = "x" + count;
            comboText.gameObject.SetActive(true);
        }
    }

    public void Cancel()
    {
        count = 0;
        comboText.gameObject.SetActive(false);
    }

    void Update()
    {
        if (count > 0 && Time.time - lastSolveTime > comboTime)
        {
            Cancel();
        }
    }
}
