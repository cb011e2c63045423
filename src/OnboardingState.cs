/*
 * Base for one tutorial step. Activate hooks EndState to ButtonToClick, disables the listed
 * buttons and shows the listed objects and itself. Execute reports 0 until that button is clicked,
 * then 1. Deactivate undoes all of this and resets the result to 0.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class OnboardingState : MonoBehaviour
{
    public List<Button> DisabledButtons;
    public Button ButtonToClick = null;
    public List<GameObject> OtherActivatedObjects;

    protected int m_ReturnValue = 0;

    public virtual void Activate()
    {
        ButtonToClick.onClick.AddListener(new UnityEngine.Events.UnityAction(EndState));

        foreach (Button button in DisabledButtons)
            button.enabled = false;

        foreach (GameObject obj in OtherActivatedObjects)
            obj.SetActive(true);

        gameObject.SetActive(true);
    }

    public virtual int Execute()
    {
        return m_ReturnValue;
    }

    public virtual void Deactivate()
    {
        // A new delegate for the same instance method compares equal to the one added, so this
        // removes the listener Activate attached.
        ButtonToClick.onClick.RemoveListener(new UnityEngine.Events.UnityAction(EndState));

        foreach (Button button in DisabledButtons)
            button.enabled = true;

        foreach (GameObject obj in OtherActivatedObjects)
            obj.SetActive(false);

        gameObject.SetActive(false);

        m_ReturnValue = 0;
    }

    public void EndState()
    {
        m_ReturnValue = 1;
    }
}
