// Stand-in for Unity's particle system (ParticleSystem, ParticleSystemRenderer): values kept, nothing emitted.
using System;

namespace UnityEngine
{
    public enum ParticleSystemRenderMode { Billboard = 0, Stretch = 1, HorizontalBillboard = 2, VerticalBillboard = 3, Mesh = 4, None = 5 }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }
    public enum ParticleSystemSimulationSpace { Local = 0, World = 1, Custom = 2 }
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }

    public struct ParticleSystemMinMaxCurve
    {
        public ParticleSystemCurveMode mode { get; set; }
        public float constant { get; set; }
        public float constantMin { get; set; }
        public float constantMax { get; set; }
        public float curveMultiplier { get; set; }
        public AnimationCurve curve { get; set; }
        public ParticleSystemMinMaxCurve(float constant) : this() { this.constant = constant; constantMax = constant; }
        public ParticleSystemMinMaxCurve(float min, float max) : this() { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = max; }
        public static implicit operator ParticleSystemMinMaxCurve(float constant) => new ParticleSystemMinMaxCurve(constant);
    }
    public struct ParticleSystemMinMaxGradient
    {
        public Color color { get; set; }
        public Color colorMin { get; set; }
        public Color colorMax { get; set; }
        public Gradient gradient { get; set; }
        public ParticleSystemMinMaxGradient(Color color) : this() { this.color = color; colorMax = color; }
        public static implicit operator ParticleSystemMinMaxGradient(Color color) => new ParticleSystemMinMaxGradient(color);
    }

    public sealed class ParticleSystem : Component
    {
        bool m_Playing, m_Paused;
        internal readonly MainSettings m_Main = new MainSettings();
        internal readonly EmissionSettings m_Emission = new EmissionSettings();

        public sealed class MainSettings
        {
            public float duration { get; set; } = 5f;
            public bool loop { get; set; } = true;
            public bool playOnAwake { get; set; } = true;
            public ParticleSystemMinMaxCurve startLifetime { get; set; } = 5f;
            public ParticleSystemMinMaxCurve startSpeed { get; set; } = 5f;
            public ParticleSystemMinMaxCurve startSize { get; set; } = 1f;
            public ParticleSystemMinMaxCurve startRotation { get; set; }
            public ParticleSystemMinMaxCurve startDelay { get; set; }
            public ParticleSystemMinMaxCurve gravityModifier { get; set; }
            public ParticleSystemMinMaxGradient startColor { get; set; } = Color.white;
            public float simulationSpeed { get; set; } = 1f;
            public ParticleSystemSimulationSpace simulationSpace { get; set; }
            public int maxParticles { get; set; } = 1000;
        }
        public sealed class EmissionSettings
        {
            public bool enabled { get; set; } = true;
            public ParticleSystemMinMaxCurve rateOverTime { get; set; } = 10f;
            public ParticleSystemMinMaxCurve rateOverDistance { get; set; }
        }
        public struct MainModule
        {
            readonly MainSettings s;
            internal MainModule(MainSettings s) { this.s = s; }
            public float duration { get => s.duration; set => s.duration = value; }
            public bool loop { get => s.loop; set => s.loop = value; }
            public bool playOnAwake { get => s.playOnAwake; set => s.playOnAwake = value; }
            public ParticleSystemMinMaxCurve startLifetime { get => s.startLifetime; set => s.startLifetime = value; }
            public ParticleSystemMinMaxCurve startSpeed { get => s.startSpeed; set => s.startSpeed = value; }
            public ParticleSystemMinMaxCurve startSize { get => s.startSize; set => s.startSize = value; }
            public ParticleSystemMinMaxCurve startRotation { get => s.startRotation; set => s.startRotation = value; }
            public ParticleSystemMinMaxCurve startDelay { get => s.startDelay; set => s.startDelay = value; }
            public ParticleSystemMinMaxCurve gravityModifier { get => s.gravityModifier; set => s.gravityModifier = value; }
            public ParticleSystemMinMaxGradient startColor { get => s.startColor; set => s.startColor = value; }
            public float simulationSpeed { get => s.simulationSpeed; set => s.simulationSpeed = value; }
            public ParticleSystemSimulationSpace simulationSpace { get => s.simulationSpace; set => s.simulationSpace = value; }
            public int maxParticles { get => s.maxParticles; set => s.maxParticles = value; }
        }
        public struct EmissionModule
        {
            readonly EmissionSettings s;
            internal EmissionModule(EmissionSettings s) { this.s = s; }
            public bool enabled { get => s.enabled; set => s.enabled = value; }
            public ParticleSystemMinMaxCurve rateOverTime { get => s.rateOverTime; set => s.rateOverTime = value; }
            public ParticleSystemMinMaxCurve rateOverDistance { get => s.rateOverDistance; set => s.rateOverDistance = value; }
        }
        public MainModule main => new MainModule(m_Main);
        public EmissionModule emission => new EmissionModule(m_Emission);
        public bool isPlaying => m_Playing && !m_Paused;
        public bool isPaused => m_Paused;
        public bool isStopped => !m_Playing;
        public bool isEmitting => isPlaying && m_Emission.enabled;
        public int particleCount => 0;
        public float time { get; set; }
        public void Play() => Play(true);
        public void Play(bool withChildren) { m_Playing = true; m_Paused = false; if (withChildren) foreach (var c in GetComponentsInChildren<ParticleSystem>()) if (c != this) { c.m_Playing = true; c.m_Paused = false; } }
        public void Pause() => Pause(true);
        public void Pause(bool withChildren) { if (m_Playing) m_Paused = true; }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) { m_Playing = false; m_Paused = false; if (withChildren) foreach (var c in GetComponentsInChildren<ParticleSystem>()) c.m_Playing = false; }
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) => Stop(withChildren);
        public void Clear() { }
        public void Clear(bool withChildren) { }
        public void Emit(int count) { }
        public void Simulate(float t) { }
        public void Simulate(float t, bool withChildren, bool restart = true, bool fixedTimeStep = true) { }
        public bool IsAlive() => isPlaying;
        public bool IsAlive(bool withChildren) => isPlaying;
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderMode renderMode { get; set; }
        public Mesh mesh { get; set; }
        public Material trailMaterial { get; set; }
        public float minParticleSize { get; set; }
        public float maxParticleSize { get; set; } = 0.5f;
        public float lengthScale { get; set; } = 2f;
        public float velocityScale { get; set; }
        public Vector3 pivot { get; set; }
        public int sortingFudge { get; set; }
    }
}
