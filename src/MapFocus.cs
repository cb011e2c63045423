/*
 * Fades a background image's alpha over half a second, ignoring time scale, and plays a slide
 * sound. Passing true fades the image to transparent and plays the slide-out sound.
 */
using UnityEngine;
using UnityEngine.UI;


public class MapFocus : MonoBehaviour
{
    public UnityEngine.UI.Image background;

    public void FadeInBackground(bool show)
    {

        background.CrossFadeAlpha(show ? 0f : 1f, .5f, true);

        if(!show)
        {
            AudioManager.Instance.PlaySound("ui_slide_in");
        }
        else
        {
            AudioManager.Instance.PlaySound("ui_slide_out");
        }
    }
}
