// Stand-in for Futile's FParticleSystem (Futile 2D framework): a node holding up to
// maxParticleCount particles. While on the stage, each update moves every particle by its speed,
// eases its scale, colour and rotation toward their end values and drops it when its lifetime is
// over.
using System;
using System.Collections.Generic;
using UnityEngine;

public class FParticleSystem : FNode
{
    /// <summary>
    /// One live particle, in the system's local space.
    /// </summary>
    public class Particle
    {
        public FAtlasElement element;
        public float x;
        public float y;
        public float scale;
        public float rotation;
        public Color color;
        public float elapsed;

        internal FParticleDefinition definition;
    }

    protected int _maxParticleCount;
    protected List<Particle> _particles = new List<Particle>();
    protected Futile _updater = null;

    /// <summary>
    /// When full, a new particle replaces the oldest one instead of being dropped.
    /// </summary>
    public bool shouldNewParticlesOverwriteExistingParticles = true;

    public FParticleSystem(int maxParticleCount)
    {
        _maxParticleCount = Math.Max(1, maxParticleCount);
    }

    /// <summary>
    /// The live particles, oldest first.
    /// </summary>
    public List<Particle> particles
    {
        get { return _particles; }
    }

    public void AddParticle(FParticleDefinition definition)
    {
        if (_particles.Count >= _maxParticleCount)
        {
            if (!shouldNewParticlesOverwriteExistingParticles) return;
            _particles.RemoveAt(0);
        }
        Particle particle = new Particle();
        particle.definition = definition;
        particle.element = definition.element;
        particle.x = definition.x;
        particle.y = definition.y;
        particle.elapsed = 0f;
        Apply(particle, 0f);
        _particles.Add(particle);
    }

    public override void HandleAddedToStage()
    {
        base.HandleAddedToStage();
        _updater = Futile.instance;
        if (_updater != null) _updater.SignalUpdate += HandleUpdate;
    }

    public override void HandleRemovedFromStage()
    {
        if (_updater != null) _updater.SignalUpdate -= HandleUpdate;
        _updater = null;
        base.HandleRemovedFromStage();
    }

    protected void HandleUpdate()
    {
        float dt = Time.deltaTime;
        for (int i = _particles.Count - 1; i >= 0; i--)
        {
            Particle particle = _particles[i];
            particle.elapsed += dt;
            FParticleDefinition definition = particle.definition;
            if (particle.elapsed >= definition.lifetime)
            {
                _particles.RemoveAt(i);
                continue;
            }
            particle.x += definition.speedX * dt;
            particle.y += definition.speedY * dt;
            Apply(particle, particle.elapsed / definition.lifetime);
        }
    }

    /// <summary>
    /// Sets scale, colour and rotation for the fraction t (0 to 1) of the lifetime.
    /// </summary>
    protected static void Apply(Particle particle, float t)
    {
        FParticleDefinition definition = particle.definition;
        float scaleT = definition.scaleEaseFunction != null ? definition.scaleEaseFunction(t, 0f, 1f, 1f) : t;
        float colorT = definition.colorEaseFunction != null ? definition.colorEaseFunction(t, 0f, 1f, 1f) : t;
        particle.scale = definition.startScale + (definition.endScale - definition.startScale) * scaleT;
        particle.color = definition.startColor + (definition.endColor - definition.startColor) * colorT;
        particle.rotation = definition.startRotation + (definition.endRotation - definition.startRotation) * t;
    }
}
