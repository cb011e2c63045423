/*
 * An empty AssaultMission subclass that adds and overrides nothing.
 */
using UnityEngine;

public class AssaultScriptTemplate :AssaultMission {

}
