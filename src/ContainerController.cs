/*
 * Copies one string into two TextMeshPro labels, sizerText and frontText, so both hold the same
 * text after each call.
 */
using TMPro;
using UnityEngine;

public class ContainerController : MonoBehaviour
{
    [Header("Texto para el tamaño")]
    public TextMeshProUGUI sizerText;
    [Header("Texto para mostrar")]
    public TextMeshProUGUI frontText;

    public void SetTextContainer(string text)
    {

        sizerText.text = text;
        frontText.text = text;
    }
}
