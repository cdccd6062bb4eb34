// Stand-in for Unity's ParticleSystem (Unity 5.0 API): nothing is simulated; every call changes
// only the state it names (Play/Stop/Pause the play state, Clear/Emit/SetParticles the particle
// list, Simulate the time) and the properties keep what is set.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemSimulationSpace
    {
        Local = 0,
    }

    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float size { get; set; }
            public float lifetime { get; set; }
            public float startLifetime { get; set; }
            public float rotation { get; set; }
            public Color32 color { get; set; }
        }

        public struct CollisionEvent { }

        List<Particle> particles = new List<Particle>();

        internal override void OnCloned() { particles = new List<Particle>(particles); }

        public float startDelay { get; set; }
        public bool isPlaying { get; private set; }
        public bool isStopped { get; private set; } = true;
        public bool isPaused { get; private set; }
        public bool loop { get; set; } = true;
        public bool playOnAwake { get; set; } = true;
        public float time { get; set; }
        /// <summary>
        /// This is fixed at 5 here, while in Unity it follows the system's configured duration,
        /// which defaults to 5 seconds.
        /// </summary>
        public float duration { get { return 5f; } }
        public float playbackSpeed { get; set; } = 1f;
        public int particleCount { get { return particles.Count; } }
        /// <summary>
        /// This is always 0 here, while in Unity it is the number of collision events the system
        /// has recorded, the array size to pass to GetCollisionEvents.
        /// </summary>
        public int safeCollisionEventSize { get { return 0; } }
        public bool enableEmission { get; set; } = true;
        public float emissionRate { get; set; } = 10f;
        public float startSpeed { get; set; } = 5f;
        public float startSize { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public float startRotation { get; set; }
        public float startLifetime { get; set; } = 5f;
        public float gravityModifier { get; set; }
        public int maxParticles { get; set; } = 1000;
        public ParticleSystemSimulationSpace simulationSpace { get; set; } = ParticleSystemSimulationSpace.Local;
        public uint randomSeed { get; set; }

        // This system, and with children every ParticleSystem below it.
        IEnumerable<ParticleSystem> Targets(bool withChildren)
        {
            if (!withChildren || gameObject == null) return new[] { this };
            return gameObject.GetComponentsInChildren<ParticleSystem>(true);
        }

        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            foreach (ParticleSystem p in Targets(withChildren)) { p.isPlaying = true; p.isStopped = false; p.isPaused = false; }
        }

        public void Stop() { Stop(true); }
        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem p in Targets(withChildren)) { p.isPlaying = false; p.isStopped = true; p.isPaused = false; }
        }

        public void Pause() { Pause(true); }
        public void Pause(bool withChildren)
        {
            foreach (ParticleSystem p in Targets(withChildren)) { p.isPlaying = false; p.isStopped = false; p.isPaused = true; }
        }

        public void Clear() { Clear(true); }
        public void Clear(bool withChildren)
        {
            foreach (ParticleSystem p in Targets(withChildren)) p.particles.Clear();
        }

        public bool IsAlive() { return IsAlive(true); }
        public bool IsAlive(bool withChildren)
        {
            foreach (ParticleSystem p in Targets(withChildren))
                if (p.isPlaying || p.isPaused || p.particles.Count > 0) return true;
            return false;
        }

        public void Simulate(float t) { Simulate(t, true, true); }
        public void Simulate(float t, bool withChildren) { Simulate(t, withChildren, true); }
        public void Simulate(float t, bool withChildren, bool restart)
        {
            foreach (ParticleSystem p in Targets(withChildren)) p.time = restart ? t : p.time + t;
        }

        void Add(Particle p)
        {
            if (particles.Count < maxParticles) particles.Add(p);
        }

        /// <summary>
        /// The emitted particles keep zero position and velocity, and startSpeed goes unused. Unity
        /// places them by the emitter's shape and launches them at startSpeed.
        /// </summary>
        public void Emit(int count)
        {
            for (int i = 0; i < count && particles.Count < maxParticles; i++)
            {
                Particle p = new Particle();
                p.size = startSize;
                p.lifetime = p.startLifetime = startLifetime;
                p.rotation = startRotation;
                p.color = startColor;
                particles.Add(p);
            }
        }

        public void Emit(Vector3 position, Vector3 velocity, float size, float lifetime, Color32 color)
        {
            Particle p = new Particle();
            p.position = position;
            p.velocity = velocity;
            p.size = size;
            p.lifetime = p.startLifetime = lifetime;
            p.color = color;
            Add(p);
        }

        public void Emit(Particle particle) { Add(particle); }

        public void SetParticles(Particle[] particles, int size)
        {
            this.particles.Clear();
            if (particles == null) return;
            int n = Math.Min(Math.Min(size, particles.Length), maxParticles);
            for (int i = 0; i < n; i++) this.particles.Add(particles[i]);
        }

        public int GetParticles(Particle[] particles)
        {
            if (particles == null) return 0;
            int n = Math.Min(particles.Length, this.particles.Count);
            this.particles.CopyTo(0, particles, 0, n);
            return n;
        }

        // No collisions are simulated.
        public int GetCollisionEvents(GameObject go, CollisionEvent[] collisionEvents) { return 0; }
    }
}
