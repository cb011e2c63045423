/*
 * Three map button states with lowercase names; locked is the zero default.
 */
using UnityEngine;

public enum EMapButtonState
{
    locked,
    on,
    selected
}
