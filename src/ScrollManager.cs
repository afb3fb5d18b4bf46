/*
 * Scrolls the chat view to its bottom, either at once through ScrollToBottom or in small timed
 * steps through ScrollChat.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScrollManager : MonoBehaviour
{
    [Header("Contenedor")]
    public ScrollRect actualScroll;

    public int IteracionesParaScroll;

    public float TiempoDeIteraciones = 0.01f;

    public void ScrollChat()
    {
        StartCoroutine(ScrollDownSmooth());
    }

    IEnumerator ScrollDownSmooth()
    {
        for (int i = 0; i < IteracionesParaScroll; i++)
        {
            yield return new WaitForSeconds(TiempoDeIteraciones);
            // Each step moves the scrollbar 10% closer to 0, the bottom: 1 becomes 0.9, then 0.81.
            actualScroll.verticalScrollbar.value = Mathf.Lerp(actualScroll.verticalScrollbar.value, 0, 0.1f);
        }
    }
    public void ScrollToBottom()
    {
        actualScroll.verticalNormalizedPosition = 0f;
    }
}
