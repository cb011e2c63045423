/*
 * Declares a sniper AI type that adds nothing to the base controller.
 */
using UnityEngine;

public class EnemySniperAIController : AIController
{
}
