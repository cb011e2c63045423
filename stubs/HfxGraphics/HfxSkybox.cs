// Replacement for the maker's HfxGraphics skybox camera component: it is switched on and off; the sky is not drawn here.
using UnityEngine;

public class HfxSkybox : MonoBehaviour
{
}
