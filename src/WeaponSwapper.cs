/*
 * Declares a Unity component type with no members of its own.
 */
using UnityEngine;
using GameClient.PersistentData;
using GameClient.Analytics;

public class WeaponSwapper : MonoBehaviour
{
}
