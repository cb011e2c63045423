using System;
using GameClient;
using GameClient.PersistentData;
using GameClient.Analytics;
using UnityEngine;
using Object = UnityEngine.Object;
using DG.Tweening;
using SniperRemote.Client;
using GameClient.ExternalUI;

/// <summary>
/// Weapon store front-end component with no members of its own.
/// </summary>
public class WeaponStoreMain : MonoBehaviour
{

}
