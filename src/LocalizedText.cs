/*
 * In Start only, sets the UI Text on this object, or failing that its TextMeshProUGUI, to the
 * localized value for key. Text loaded after Start is not picked up.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

// Localize text  
public class LocalizedText : MonoBehaviour
{
    public string key;

    void Start()
    {
        // Get text component
        Text textComponent = GetComponent<Text>();
        TextMeshProUGUI textMesh = GetComponent<TextMeshProUGUI>();
        if (textComponent != null)
        {
            textComponent.text = LocalizationManager.instance.GetLocalizedValue(key);
        }
        else if (textMesh != null)
        {
            textMesh.text = LocalizationManager.instance.GetLocalizedValue(key);
        }
    }
}
