/*
 * Overrides the attached Light's intensity with lightIntensity once, in Start.
 */
using UnityEngine;

[RequireComponent(typeof(Light))]
public class SetRuntimeLightIntensity : MonoBehaviour {
    
    public float lightIntensity = 1.3f;

    void Start()
    {
        GetComponent<Light>().intensity = lightIntensity;
    }

}
