// Stand-in for the Unity engine's Animator (with AnimatorStateInfo, AnimatorControllerParameter, AnimatorCullingMode): keeps its parameters, triggers, played states and settings, readable back; it moves nothing. A played state has no motion, so it runs one second per normalized unit (times speed) and never changes by itself.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorCullingMode
    {
        AlwaysAnimate = 0,
        CullUpdateTransforms = 1
    }

    /// <summary>One parameter an animator holds.</summary>
    public class AnimatorControllerParameter
    {
        public string name { get; set; }
    }

    /// <summary>The state a layer is in: its name (as hashes) and how far it has run.</summary>
    public struct AnimatorStateInfo
    {
        private int m_FullPathHash;
        private int m_ShortNameHash;
        private float m_NormalizedTime;

        internal AnimatorStateInfo(int fullPathHash, int shortNameHash, float normalizedTime)
        {
            m_FullPathHash = fullPathHash;
            m_ShortNameHash = shortNameHash;
            m_NormalizedTime = normalizedTime;
        }

        /// <summary>How many times the state has run through (1 = once).</summary>
        public float normalizedTime { get { return m_NormalizedTime; } }

        /// <summary>True when the name ("State" or "Layer.State") is this state's.</summary>
        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash != 0 && (hash == m_ShortNameHash || hash == m_FullPathHash);
        }
    }

    /// <summary>Drives a character's animation from parameters; here it only keeps them and the states played.</summary>
    public class Animator : Behaviour
    {
        private const string k_BaseLayerName = "Base Layer";

        private class State
        {
            public string name;
            public float startNormalizedTime;
            public float startTime;
        }

        private readonly List<string> m_ParameterNames = new List<string>();
        private readonly Dictionary<string, float> m_Values = new Dictionary<string, float>();
        private readonly Dictionary<int, State> m_States = new Dictionary<int, State>();
        private readonly Dictionary<int, float> m_LayerWeights = new Dictionary<int, float>();
        private RuntimeAnimatorController m_Controller;

        public float speed { get; set; } = 1f;
        public AnimatorCullingMode cullingMode { get; set; }

        /// <summary>The controller; setting it starts the animator over, as in Unity.</summary>
        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set
            {
                m_Controller = value;
                Rebind();
            }
        }

        /// <summary>The parameters set on this animator, in the order they were first set.</summary>
        public AnimatorControllerParameter[] parameters
        {
            get
            {
                AnimatorControllerParameter[] result = new AnimatorControllerParameter[m_ParameterNames.Count];
                for (int i = 0; i < result.Length; i++)
                {
                    result[i] = new AnimatorControllerParameter { name = m_ParameterNames[i] };
                }
                return result;
            }
        }

        public int parameterCount { get { return m_ParameterNames.Count; } }

        public void SetTrigger(string name)
        {
            Set(name, 1f);
        }

        /// <summary>Clears a trigger; nothing consumes triggers here, so one stays set until reset.</summary>
        public void ResetTrigger(string name)
        {
            Set(name, 0f);
        }

        public void SetBool(string name, bool value)
        {
            Set(name, value ? 1f : 0f);
        }

        /// <summary>A bool's value, or whether a trigger is set.</summary>
        public bool GetBool(string name)
        {
            return Get(name) != 0f;
        }

        public void SetInteger(string name, int value)
        {
            Set(name, value);
        }

        public int GetInteger(string name)
        {
            return (int)Get(name);
        }

        public void SetFloat(string name, float value)
        {
            Set(name, value);
        }

        public float GetFloat(string name)
        {
            return Get(name);
        }

        /// <summary>
        /// Makes the named state current on the layer (-1 = the base layer) from normalizedTime; when it is left
        /// out, a state already current carries on and another starts from 0.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            int index = Math.Max(layer, 0);
            State current;
            if (float.IsNegativeInfinity(normalizedTime) && m_States.TryGetValue(index, out current) && current.name == stateName)
            {
                return;
            }
            m_States[index] = new State
            {
                name = stateName,
                startNormalizedTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime,
                startTime = Time.time
            };
        }

        /// <summary>The layer's current state; a layer where nothing was played has none (no name matches).</summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            State state;
            if (!m_States.TryGetValue(layerIndex, out state))
            {
                return new AnimatorStateInfo(0, 0, 0f);
            }
            string layerName = layerIndex == 0 ? k_BaseLayerName : null;
            float normalizedTime = state.startNormalizedTime + (Time.time - state.startTime) * speed;
            return new AnimatorStateInfo(layerName != null ? StringToHash(layerName + "." + state.name) : 0, StringToHash(state.name), normalizedTime);
        }

        /// <summary>The index of a named layer: only the base layer is known without a controller asset, -1 otherwise.</summary>
        public int GetLayerIndex(string layerName)
        {
            return layerName == k_BaseLayerName ? 0 : -1;
        }

        public void SetLayerWeight(int layerIndex, float weight)
        {
            m_LayerWeights[layerIndex] = weight;
        }

        /// <summary>The first state machine behaviour of that type: the controller has no state machines here, so none.</summary>
        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            return null;
        }

        /// <summary>Starts over: no state is current and every parameter is back to its default (0, false).</summary>
        public void Rebind()
        {
            m_States.Clear();
            m_Values.Clear();
        }

        /// <summary>Leaves playback mode (never entered here).</summary>
        public void StopPlayback()
        {
        }

        public void Stop()
        {
        }

        /// <summary>The hash Unity gives a name: its CRC-32.</summary>
        internal static int StringToHash(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return 0;
            }
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
                }
            }
            return (int)~crc;
        }

        private void Set(string name, float value)
        {
            if (!m_ParameterNames.Contains(name))
            {
                m_ParameterNames.Add(name);
            }
            m_Values[name] = value;
        }

        private float Get(string name)
        {
            float value;
            return m_Values.TryGetValue(name, out value) ? value : 0f;
        }
    }
}
