using UnityEngine;
using UnityEngine.UI;

public class LocalizedImage : MonoBehaviour
{
    public string key;

    // Use this for initialization
    void Start()
    {
        // Runs in Start, so the language must already be loaded; a missing sprite keeps whatever
        // image the prefab had.
        Sprite localizedSprite = LocalizationManager.instance.GetLocalizedSprite(key);
        if (localizedSprite != null)
        {
            GetComponent<Image>().sprite = localizedSprite;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
