/*
 * Publishes global shader values for character lighting at start and after inspector edits;
 * ExecuteInEditMode makes the editor view update too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CharacterLightingController : MonoBehaviour
{
    public Color characterUpColor;
    public Color characterDownColor;

    [HideInInspector]
    public float characterHeightColorStart;
    [HideInInspector]
    public float characterHeightColorEnd;

    private void Start()
    {
        SetGlobals();
    }

    private void OnValidate()
    {
        SetGlobals();
    }

    private void SetGlobals()
    {
        Shader.SetGlobalColor("_CharacterUpColor", characterUpColor);
        Shader.SetGlobalColor("_CharacterDownColor", characterDownColor);

        // Packs the start height and the span, not both ends: a start of 1 and an end of 3 give
        // (1, 2).
        var localHeights = new Vector2(characterHeightColorStart, characterHeightColorEnd - characterHeightColorStart);
        Shader.SetGlobalVector("_WorldHeightInfluence", localHeights);
    }
}
