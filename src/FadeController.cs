/*
 * Runs the screen fades for the day scene. On start the black overlay fades out, then after a
 * 1.5-second pause the day image and its text fade out and the image is hidden. FadeOut brings the
 * overlay back to full black and leaves it there.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FadeController : MonoBehaviour
{
    [Header("Este es el fade")] 
    public GameObject Fade;

    [Header("Imagen del día")] 
    public GameObject dayImage;

    [Header("Texto del día")] 
    public TextMeshProUGUI textDay;

    [Header("Imagen fin del juego")] 
    public GameObject finalImage;
    // Start is called before the first frame update
    void Start()
    {
        // Started by method name with a single argument; true selects the fade-away path.
        StartCoroutine("FadeImage",true);
    }

    IEnumerator FadeImageDay()
    {
        yield return new WaitForSeconds(1.5f);
        // i falls by the frame time each frame, so the fade lasts about one second at any frame
        // rate.
        for (float i = 1; i >= 0; i -= Time.deltaTime)
        {
            // set color with i as alpha
            textDay.color = new Color(1, 1, 1, i);
            dayImage.GetComponent<Image>().color = new Color(1, 1, 1, i);
            yield return null;
        }
        dayImage.SetActive(false);
    }
    
    public void FadeOut()
    {
        StartCoroutine(FadeImage(false));
    }

    /// <summary>
    /// Ids 1 to 4 each open one external page; any other id does nothing.
    /// </summary>
    public void NavigateTo(int id)
    {
        switch (id)
        {
            case 1:
                Application.OpenURL("https://www.facebook.com/ExampleGameStudio");
                break;
            case 2:
                Application.OpenURL("https://www.instagram.com/examplegamestudio/");
                break;
            case 3:
                Application.OpenURL("https://twitter.com/ExampleGameStudio/");
                break;
            case 4:
                Application.OpenURL("https://gamestudio.example");
                break;
        }
    }

    void FadeFinalImage()
    {
        finalImage.SetActive(true);
    }
    IEnumerator FadeImage(bool fadeAway)
    {
        Fade.SetActive(true);
        // Both directions turn dayImage on; only the fade-away path hides it again, through
        // FadeImageDay.
        dayImage.SetActive(true);
        // fade from opaque to transparent
        if (fadeAway)
        {
            for (float i = 1; i >= 0; i -= Time.deltaTime)
            {
                // set color with i as alpha
                Fade.GetComponent<Image>().color = new Color(0, 0, 0, i);
                yield return null;
            }
            Fade.SetActive(false);
            StartCoroutine(FadeImageDay());
        }
        // fade from transparent to opaque
        else
        {
            // Ends once alpha passes 1 without deactivating Fade, so the screen stays black.
            for (float i = 0; i <= 1; i += Time.deltaTime)
            {
                // set color with i as alpha
                Fade.GetComponent<Image>().color = new Color(0, 0, 0, i);
                yield return null;
            }
        } 
    }
}
