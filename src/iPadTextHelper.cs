/*
 * On 4:3 screens sets the sibling Text's font size to ipadFontSize. Otherwise it removes itself in
 * Awake, leaving the text unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class iPadTextHelper : MonoBehaviour 
{
    public int ipadFontSize;

    void Awake()
    {
        if(FlowManager.is43AspectRatio == false)
        {
            Destroy(this);
            return;
        }

        Text text = this.GetComponent<Text>();
        text.fontSize = ipadFontSize;
    }
}
