/*
 * Covers scene changes with a full-screen panel. Each fader fades its panel to clear on Start and
 * registers itself as the static instance, and FadeOut asks that instance to fade to opaque and
 * load the scene after the same 0.4 s. With no live fader, the scene loads at once.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FadeTransition : MonoBehaviour
{
    private static FadeTransition instance;

    public Image panel;

    private float delay = 0.4f;

    private string sceneToLoad;

    public static void FadeOut(string sceneName)
    {
        if(instance != null)
        {
            instance.BeginFadeOut(sceneName);
        }
        else
        {
            Debug.Log("ERR: Tried to fade, but this scene has no fader! Loading scene anyways...");
            if(sceneName != null)
            {
                SceneManager.LoadScene(sceneName);
            }
            else
            {
                Debug.Log("ERR: Could not load scene, name was null!");
            }

        }
    }
    
    void Start()
    {
        panel.gameObject.SetActive(true);
        panel.CrossFadeAlpha(0.0f, delay, false);
        instance = this;
    }

    public void BeginFadeOut(string sceneName)
    {
        panel.CrossFadeAlpha(1.0f, delay, false);
        sceneToLoad = sceneName;
        if(sceneName != null)
        {
            // Invoke finds Load by its name, so renaming that method stops the load.
            Invoke("Load", delay);
        }
        else
        {
            Debug.Log("ERR: Could not load scene, name was null!");
        }
    }

    void Load()
    {
        SceneManager.LoadScene(sceneToLoad);
    }
}
