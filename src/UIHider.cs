/*
 * Makes every listed canvas group transparent for m_hideTime seconds, then opaque again. Disabling
 * the component stops the pending coroutine and restores them at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIHider : MonoBehaviour
{
    [SerializeField]
    private List<CanvasGroup>       m_groups;
    [SerializeField]
    private int                     m_hideTime;
    
    /// <summary>
    /// Each call starts its own coroutine, so overlapping calls each restore the groups after their
    /// own delay.
    /// </summary>
    public void Hide()
    {
        StartCoroutine(DelayedHide());
    }

    void OnDisable()
    {
        Show();
    }

    void Show()
    {
        StopAllCoroutines();
        foreach (CanvasGroup group in m_groups)
        {
            group.alpha = 1f;
        }
        
    }

    IEnumerator DelayedHide()
    {
		foreach (CanvasGroup group in m_groups)
        {
            group.alpha = 0f;
        }


        yield return new WaitForSeconds(m_hideTime);


		foreach (CanvasGroup group in m_groups)
        {
            group.alpha = 1f;
        }
    }
}
