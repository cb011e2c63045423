/*
 * Declares a Unity component type with no fields or behaviour of its own.
 */
using System;
using GameClient;
using GameClient.PersistentData;
using GameClient.Analytics;
using UnityEngine;
using Object = UnityEngine.Object;
using SniperRemote.Client;

public class WeaponStoreMain : MonoBehaviour
{

}
