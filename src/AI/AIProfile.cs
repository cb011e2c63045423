/*
 * Unity asset holding three lists of action elements, grouped as out of cover, interrupting and in
 * cover.
 */
using System.Collections.Generic;
using UnityEngine;
using AI.Actions;

namespace AI
{
    public class AIProfile: ScriptableObject 
    {
        public List<ActionElement> outOfCoverActions;
        public List<ActionElement> interuptingActions;
        public List<ActionElement> inCoverActions;
    }
}
