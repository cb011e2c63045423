/*
 * Empty component; it declares no fields or behavior.
 */
using UnityEngine;
using GameClient.Localization;

public class RequirementIconManager : MonoBehaviour
{
}
