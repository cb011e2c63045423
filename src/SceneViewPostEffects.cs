/*
 * Edit-mode component with no members or behaviour of its own.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SceneViewPostEffects : MonoBehaviour
{
}
