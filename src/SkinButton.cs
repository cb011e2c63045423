using UnityEngine;

/// <summary>
/// Only holds references for a skin choice: the highlight, the button and the skin icon.
/// </summary>
public class SkinButton : MonoBehaviour 
{
    public GameObject Selected;     // Highlight object
    public UnityEngine.UI.Button Button;        // Button
    public UnityEngine.UI.Image SkinIcon;           
    
    // Use this for initialization
    void Start () 
    {
    
    }
    
    // Update is called once per frame
    void Update () 
    {
    
    }   
}
