// Stand-in for the Unity engine's ParticleSystem (with its EmissionModule and MinMaxCurve): keeps whether it plays, loops and emits; no particle is simulated, so the system is alive only while it plays with emission on.
namespace UnityEngine
{
    /// <summary>A particle system: playing state and emission settings, no particles.</summary>
    public sealed class ParticleSystem : Component
    {
        private bool m_IsPlaying;
        private bool m_EmissionEnabled = true;
        private MinMaxCurve m_EmissionRate = new MinMaxCurve(10f);

        /// <summary>A value that can vary over a particle's life; only the constant form is used.</summary>
        public struct MinMaxCurve
        {
            private float m_Constant;

            public MinMaxCurve(float constant)
            {
                m_Constant = constant;
            }
        }

        /// <summary>A view onto the system's emission settings; writes go to the system, as in Unity.</summary>
        public struct EmissionModule
        {
            private ParticleSystem m_System;

            internal EmissionModule(ParticleSystem system)
            {
                m_System = system;
            }

            public bool enabled
            {
                get { return m_System.m_EmissionEnabled; }
                set { m_System.m_EmissionEnabled = value; }
            }

            public MinMaxCurve rate
            {
                get { return m_System.m_EmissionRate; }
                set { m_System.m_EmissionRate = value; }
            }
        }

        public bool loop { get; set; } = true;
        public EmissionModule emission { get { return new EmissionModule(this); } }

        /// <summary>Starts this system (and those below it).</summary>
        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system.m_IsPlaying = true;
            }
        }

        /// <summary>Stops this system (and those below it).</summary>
        public void Stop(bool withChildren = true)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system.m_IsPlaying = false;
            }
        }

        /// <summary>Particles are not simulated, so there are live particles only while a system plays and emits.</summary>
        public bool IsAlive(bool withChildren = true)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                if (system.m_IsPlaying && system.m_EmissionEnabled)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>Emits nothing: there is no simulation for the particles to live in.</summary>
        public void Emit(int count)
        {
        }

        private ParticleSystem[] Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new ParticleSystem[] { this };
        }
    }
}
