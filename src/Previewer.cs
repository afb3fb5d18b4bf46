/*
 * Hides the whole previewer object when ClosePreviewer is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class Previewer : MonoBehaviour
{
    public Image image;
    public void ClosePreviewer()
    {
        gameObject.SetActive(false);
    }
    
}
