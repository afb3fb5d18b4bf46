using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Main menu: prepares the save file, offers Continue when a save exists, and fades into the chat
/// scene.
/// </summary>
public class MainScreenController : MonoBehaviour
{
    [Header("Submenu")] 
    public GameObject submenu;
    
    [Header("Texto")]
    public GameObject blinkText;
    
    //Este es el fade
    [Header("Fade")]
    public GameObject Fade;
    
    public GameObject btnContinue;
    
    // Start is called before the first frame update
    void Start()
    {
        // The JSON file must exist before HasConversation reads it.
        FindObjectOfType<JsonHelper>().CreateJson();
        
        //Revisa si tiene guardado
        if (FindObjectOfType<JsonHelper>().HasConversation())
        {
            btnContinue.SetActive(true);
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Wipes the save just like NewGame, so it always starts from scratch.
    /// </summary>
    public void TouchToContinue()
    {
        Fade.SetActive(true);
        //CreateNewJsonFile() : Esta función limpia todo el json, crea el json si no existe, 
        //si existe la elimina la crea y vuelve a crearla
        
        FindObjectOfType<JsonHelper>().CreateNewJsonFile();
        StartCoroutine("FadeImage",false);
    }
    public void NewGame()
    {
        Fade.SetActive(true);
        //CreateNewJsonFile() : Esta función limpia todo el json, crea el json si no existe, 
        //si existe la elimina la crea y vuelve a crearla
        
        FindObjectOfType<JsonHelper>().CreateNewJsonFile();
        StartCoroutine("FadeImage",false);
    }
    
    /// <summary>
    /// Keeps the existing save; the loaded scene reads the day from it.
    /// </summary>
    public void LoadGame()
    {
        Fade.SetActive(true);
        
        StartCoroutine("FadeImage",false);
    }

    public void Exit()
    {
        Application.Quit();
    }
    
    IEnumerator FadeImage(bool fadeAway)
    {
        // fade from opaque to transparent
        if (fadeAway)
        {
            for (float i = 1; i >= 0; i -= Time.deltaTime)
            {
                // set color with i as alpha
                Fade.GetComponent<Image>().color = new Color(0, 0, 0, i);
                yield return null;
            }
        }
        // fade from transparent to opaque
        else
        {
            // Only the fade to black loads the next scene; fadeAway true never changes scene.
            for (float i = 0; i <= 1; i += Time.deltaTime)
            {
                // set color with i as alpha
                Fade.GetComponent<Image>().color = new Color(0, 0, 0, i);
                yield return null;
            }
            
            // Started by name, so renaming LoadYourAsyncScene silently breaks the menu.
            StartCoroutine("LoadYourAsyncScene");
        }
    }
    
    IEnumerator LoadYourAsyncScene()
    {
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync("MainScreen");
        
        while (asyncLoad.isDone == false)
        {
            yield return null;
        }
    }
}
