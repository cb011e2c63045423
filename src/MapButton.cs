/*
 * Shows one of three child objects to reflect a map button's state. SetButtonState hides the
 * locked, on and selected objects, then enables the one that matches the state.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapButton : MonoBehaviour
{
    public GameObject Locked;
    public GameObject On;
    public GameObject Selected;
    public Slider ProgressBar;


    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetButtonState(EMapButtonState state)
    {
        Locked.SetActive(false);
        On.SetActive(false);
        Selected.SetActive(false);

        // A state without a case leaves all three objects hidden.
        switch(state)
        {
            case EMapButtonState.locked:
                Locked.SetActive(true);
                break;

            case EMapButtonState.on:
                On.SetActive(true);
                break;

            case EMapButtonState.selected:
                Selected.SetActive(true);
                break;
        }
    }
}
