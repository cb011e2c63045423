/*
 * Declares an empty GameScript subclass that adds no members.
 */
using UnityEngine;

public class Monastery_Primary_033 : GameScript
{
}
