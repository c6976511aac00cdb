// Stand-in for the Unity engine's ParticleSystem (UnityEngine): keeps its settings and play state on the engine
// clock (a non-looping system stops playing once its duration has passed); emits no particles by itself, it holds
// the particles given with SetParticles.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        bool m_Playing;
        float m_StartTime;
        bool m_EmissionEnabled = true;
        bool m_ColorOverLifetimeEnabled;
        float m_ShapeRadius = 1f;
        Particle[] m_Particles = new Particle[0];

        public float duration { get; set; } = 5f;
        public bool loop { get; set; } = true;
        public Color startColor { get; set; } = Color.white;
        public float startSize { get; set; } = 1f;

        float Elapsed => Time.time - m_StartTime;

        public bool isPlaying => m_Playing && (loop || Elapsed < duration);

        public float time
        {
            get
            {
                if (!m_Playing) return 0f;
                return loop && duration > 0f ? Elapsed % duration : Math.Min(Elapsed, duration);
            }
            set => m_StartTime = Time.time - value;
        }

        public EmissionModule emission => new EmissionModule(this);
        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule(this);
        public ShapeModule shape => new ShapeModule(this);

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system.m_Playing = true;
                system.m_StartTime = Time.time;
            }
        }

        public void Stop(bool withChildren = true)
        {
            foreach (ParticleSystem system in Systems(withChildren))
                system.m_Playing = false;
        }

        IEnumerable<ParticleSystem> Systems(bool withChildren) =>
            withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

        public int GetParticles(Particle[] particles)
        {
            int count = Math.Min(particles.Length, m_Particles.Length);
            Array.Copy(m_Particles, particles, count);
            return count;
        }

        /// <summary>
        /// Keeps a copy of the first size particles unchanged; Unity's system ages them while it
        /// simulates, lowering remainingLifetime and removing dead ones, which never happens here.
        /// </summary>
        public void SetParticles(Particle[] particles, int size)
        {
            m_Particles = new Particle[Math.Min(size, particles.Length)];
            Array.Copy(particles, m_Particles, m_Particles.Length);
        }

        public struct Particle
        {
            public float remainingLifetime { get; set; }
            public float startLifetime { get; set; }
            public Color32 startColor { get; set; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem m_System;
            internal EmissionModule(ParticleSystem system) { m_System = system; }
            public bool enabled { get => m_System.m_EmissionEnabled; set => m_System.m_EmissionEnabled = value; }
        }

        public struct ColorOverLifetimeModule
        {
            readonly ParticleSystem m_System;
            internal ColorOverLifetimeModule(ParticleSystem system) { m_System = system; }
            public bool enabled { get => m_System.m_ColorOverLifetimeEnabled; set => m_System.m_ColorOverLifetimeEnabled = value; }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem m_System;
            internal ShapeModule(ParticleSystem system) { m_System = system; }
            public float radius { get => m_System.m_ShapeRadius; set => m_System.m_ShapeRadius = value; }
        }
    }
}
