/*
 * Declares a card subtype that adds no members beyond those of Card.
 */
using UnityEngine;

public class OutpostCard : Card 
{
}
