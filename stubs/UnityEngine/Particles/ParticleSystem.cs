// Stand-in for UnityEngine.ParticleSystem (with its main module), the legacy ParticleEmitter and
// ParticleAnimator: they keep the values set and emit nothing.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        internal MinMaxGradient m_StartColor = new MinMaxGradient(Color.white);

        public ParticleSystem()
        {
            startSize = 1f;
            startSpeed = 5f;
        }

        public float startSpeed { get; set; }
        public float startSize { get; set; }
        public float gravityModifier { get; set; }

        public MainModule main { get { return new MainModule(this); } }

        // No particle is ever emitted, so playing, pausing and stopping change nothing that can be seen.
        public void Play() { }
        public void Pause() { }
        public void Stop() { }
        public void Stop(bool withChildren) { }

        // A view of the system's main settings; writes go to the system, as Unity's module structs do.
        public struct MainModule
        {
            readonly ParticleSystem m_System;

            internal MainModule(ParticleSystem system) { m_System = system; }

            public MinMaxGradient startColor
            {
                get { return m_System.m_StartColor; }
                set { m_System.m_StartColor = value; }
            }
        }

        public struct MinMaxGradient
        {
            public MinMaxGradient(Color color) { this.color = color; }

            public Color color { get; set; }

            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }
    }

    public class ParticleEmitter : Component
    {
        public float minSize { get; set; }
        public float maxSize { get; set; }
        public Vector3 worldVelocity { get; set; }
        public Vector3 localVelocity { get; set; }
        public Vector3 rndVelocity { get; set; }
    }

    public class ParticleAnimator : Component
    {
        public Vector3 force { get; set; }
        public Vector3 rndForce { get; set; }
    }
}
