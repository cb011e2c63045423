/*
 * Declares a Unity component type with no fields, methods or behaviour of its own.
 */
using UnityEngine;


public class CrateOpenPopup : MonoBehaviour
{
}
