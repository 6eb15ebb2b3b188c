// Stand-in for UnityEngine.ParticleSystem (Unity engine): simulates nothing; keeps the particles it was asked to emit.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        // Particles stay until Clear() or SetParticles(): there is no simulation, so none expire.
        private List<Particle> _particles;
        private bool _isPlaying;
        private float _startSize = 1f;
        private Color _startColor = Color.white;

        public bool isPlaying
        {
            get { return _isPlaying; }
        }

        public int particleCount
        {
            get { return _particles != null ? _particles.Count : 0; }
        }

        public float startSize
        {
            get { return _startSize; }
            set { _startSize = value; }
        }

        public Color startColor
        {
            get { return _startColor; }
            set { _startColor = value; }
        }

        public MainModule main
        {
            get { return new MainModule(); }
        }

        public void Play()
        {
            _isPlaying = true;
        }

        public void Clear()
        {
            if (_particles != null)
            {
                _particles.Clear();
            }
        }

        // Each emitted particle is appended, so indices stay stable until Clear or SetParticles.
        public void Emit(EmitParams emitParams, int count)
        {
            if (_particles == null)
            {
                _particles = new List<Particle>();
            }
            for (int i = 0; i < count; i++)
            {
                Particle p = new Particle();
                p.position = emitParams.position;
                p.startSize = emitParams.StartSizeSet ? emitParams.startSize : _startSize;
                _particles.Add(p);
            }
        }

        public int GetParticles(Particle[] particles)
        {
            int count = Math.Min(particles.Length, particleCount);
            for (int i = 0; i < count; i++)
            {
                particles[i] = _particles[i];
            }
            return count;
        }

        // Replaces every particle with the first size entries of the array.
        public void SetParticles(Particle[] particles, int size)
        {
            int count = Math.Min(size, particles.Length);
            _particles = new List<Particle>(count);
            for (int i = 0; i < count; i++)
            {
                _particles.Add(particles[i]);
            }
        }

        public struct EmitParams
        {
            public Vector3 position { get; set; }

            public Vector3 velocity { get; set; }

            public Vector3 rotation3D { get; set; }

            private float _startSize;
            private bool _startSizeSet;

            // Unset, the system's own startSize is used, as in Unity.
            public float startSize
            {
                get { return _startSize; }
                set { _startSize = value; _startSizeSet = true; }
            }

            internal bool StartSizeSet
            {
                get { return _startSizeSet; }
            }

            public float startLifetime { get; set; }

            public Color32 startColor { get; set; }
        }

        public struct Particle
        {
            public Vector3 position { get; set; }

            public float startSize { get; set; }
        }

        // The system's main settings; the start speed is Unity's default of 5.
        public struct MainModule
        {
            public MinMaxCurve startSpeed
            {
                get { return new MinMaxCurve(5f); }
            }
        }

        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant)
            {
                this.constant = constant;
            }

            public float constant { get; }
        }
    }
}
