// Stand-in for the Unity engine's exception types: UnityException and MissingReferenceException.
using System;

namespace UnityEngine
{
    public class UnityException : SystemException
    {
        public UnityException()
        {
        }

        public UnityException(string message)
            : base(message)
        {
        }
    }

    /// <summary>Thrown when a destroyed object is used.</summary>
    public class MissingReferenceException : SystemException
    {
        public MissingReferenceException()
        {
        }

        public MissingReferenceException(string message)
            : base(message)
        {
        }
    }
}
