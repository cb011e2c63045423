using System;

namespace AI.Actions
{
    /// <summary>
    /// One entry of an AIProfile's action list: the action and the probability it is picked with.
    /// </summary>
    [Serializable]
    public class ActionElement
    {
        public AIAction action;
        public float probability;
    }
}
