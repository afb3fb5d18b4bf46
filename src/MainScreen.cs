/*
 * Starts the Presentation coroutine by name when the scene starts; it waits one frame and ends,
 * changing nothing else.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainScreen : MonoBehaviour
{
    [Header("Instrucciones")] public GameObject Warnings;
    [Header("Fade")] public GameObject Fade;

    [Header("Menú principal")] public GameObject Menu;
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine("Presentation");
    }

    IEnumerator Presentation()
    {
        yield return null;
    }
}
