/*
 * Spawns bursts of particles on the current page. Each method loops count times and builds an
 * independent FParticleDefinition. Its start color comes from RandomUtils.RandomColor around a
 * base color, and its speed, rotation, lifetime and scale are random within fixed ranges. Its
 * position is jittered by up to a variance on each axis. Every particle goes to
 * Main.instance.currentPage, through ParticleGravtyAdd for Coins and ParticleAdd for the rest. A
 * count of zero or less spawns nothing.
 */
using UnityEngine;
using System;

public class FxParticles
{
	public static Color defaultPoisonVariance = new Color(0.15f, 0.15f, 0.25f, 0f);
    public static Color defaultPoisonColor = new Color(0.3f, 0.9f, 0.5f);
    public static Color COLOR_ZERO = new Color(0f, 0f, 0f, 0f);
    
    public static Color defaultCoinsVariance = new Color(0.15f, 0.15f, 0.25f, 0f);

    /// <summary>
    /// speedY ranges from -5 to 100, so most particles move upward, and scale shrinks to zero with
    /// an exponential ease-out. Example: scaleRatio 2 gives start scales from 1.5 × 0.35 × 2 = 1.05
    /// up to 5 × 0.35 × 2 = 3.5.
    /// </summary>
    public static void Fire(Vector2 pos, int count = 10, float posVariance = 0f, float scaleRatio = 1f)
    {
        Color col = new Color(0.15f, 0.15f, 0.05f, 0f);
        Color end = new Color(0.6f, 0.6f, 0.3f, 1f);
        for (int i = 0; i < count; i++)
        {
            FParticleDefinition particle = new FParticleDefinition("soleil_aura");
            // Equal odds between two base colors that differ only in the green channel.
            if (RXRandom.Float() < 0.5f)
                particle.startColor = RandomUtils.RandomColor(new Color(1f, 0.8f, 0.05f), col);
            else
                particle.startColor = RandomUtils.RandomColor(new Color(1f, 0.3f, 0.05f), col);
            particle.endColor = end;

            particle.speedX = RXRandom.Range(-50f, 50f);
            particle.speedY = RXRandom.Range(-5f, 100f);
            particle.startRotation = 0;
            // End rotation equals start rotation, so the particle never spins.
            particle.endRotation = particle.startRotation;
            particle.lifetime = RXRandom.Range(0.5f, 2f);
            particle.startScale = RXRandom.Range(1.5f, 5f) * 0.35f * scaleRatio;
            particle.endScale = 0;
            particle.scaleEaseFunction = GoEaseExponential.EaseOut;

            // With posVariance 0 both ranges collapse to zero and every particle starts exactly at
            // pos.
            particle.x = pos.x + RXRandom.Range(-posVariance, posVariance);
            particle.y = pos.y + RXRandom.Range(-posVariance, posVariance);
            Main.instance.currentPage.ParticleAdd(particle);
        }
    }

    public static void Poison(Vector2 pos, int count, float posVariance)
    {
    	// Uses defaultPoisonColor as both the base color and the end color, with scaleRatio 1.
    	Poison(pos, count, posVariance, defaultPoisonColor);
    }

    /// <summary>
    /// end is both the base of each randomized start color and the final color, so particles settle
    /// back toward it. Speeds are 0.8 of Fire's ranges, and lifetime is halved to 0.25 to 1.
    /// </summary>
    public static void Poison(Vector2 pos, int count, float posVariance, Color end, float scaleRatio = 1f)
    {
        Color col = defaultPoisonVariance;
        for (int i = 0; i < count; i++)
        {
            FParticleDefinition particle = new FParticleDefinition("pbubble");
            particle.startColor = RandomUtils.RandomColor(end, col);
            particle.endColor = end;

            particle.speedX = RXRandom.Range(-50f, 50f) * 0.8f;
            particle.speedY = RXRandom.Range(-5f, 100f) * 0.8f;
            // A random angle between -180 and 180 that holds for the whole lifetime.
            particle.startRotation = RXRandom.Range(-180,180);
            particle.endRotation = particle.startRotation;
            particle.lifetime = RXRandom.Range(0.5f, 2f) * 0.5f;
            particle.startScale = RXRandom.Range(1.5f, 5f) * 0.2f * scaleRatio;
            particle.endScale = 0;

            particle.x = pos.x + RXRandom.Range(-posVariance, posVariance);
            particle.y = pos.y + RXRandom.Range(-posVariance, posVariance);
            Main.instance.currentPage.ParticleAdd(particle);
        }
    }

    /// <summary>
    /// Start color is white at 0.2 alpha, spread by a grey variance with zero alpha, and it fades
    /// to fully transparent. Both speed axes are symmetric, so particles scatter in every
    /// direction; speedRatio 2 gives up to ±40 per axis (50 × 0.4 × 2).
    /// </summary>
    public static void Blood(Vector2 pos, int count = 10, float posVariance = 0f, float scaleRatio = 1f, float speedRatio = 1f)
    {
        Color col = new Color(0.5f, 0.5f, 0.5f, 0f);
        Color start = new Color(1f, 1f, 1f, 0.2f);
        Color end = new Color(1f, 1f, 1f, 0f);
        for (int i = 0; i < count; i++)
        {
            FParticleDefinition particle = new FParticleDefinition("psmoke0");
            particle.startColor = RandomUtils.RandomColor(start, col);
            particle.endColor = end;

            particle.speedX = RXRandom.Range(-50f, 50f) * 0.4f * speedRatio;
            particle.speedY = RXRandom.Range(-50f, 50f) * 0.4f * speedRatio;
            particle.startRotation = RXRandom.Range(-180,180);
            particle.endRotation = particle.startRotation;
            // Lifetime is 0.125 to 0.5, the shortest of these effects.
            particle.lifetime = RXRandom.Range(0.5f, 2f) * 0.25f;
            particle.startScale = RXRandom.Range(1.5f, 5f) * 0.1f * scaleRatio;
            particle.endScale = 0;
            particle.scaleEaseFunction = GoEaseExponential.EaseIn;

            particle.x = pos.x + RXRandom.Range(-posVariance, posVariance);
            particle.y = pos.y + RXRandom.Range(-posVariance, posVariance);
            Main.instance.currentPage.ParticleAdd(particle);
        }
    }

    public static void Stars(Vector2 pos, int count, float posVariance, Color end, Color variance, float scaleRatio = 1f, bool forceParticlesOnStage = false)
    {
        // Passing Vector2.zero as speed selects the random-velocity branch of the main overload.
        Stars(pos, count, posVariance, end, variance, Vector2.zero, scaleRatio, forceParticlesOnStage);
    }

    /// <summary>
    /// A nonzero speed gives every particle exactly that velocity and no rotation; otherwise each
    /// particle gets a random velocity and angle. Start scale is scaleRatio itself, with no random
    /// factor, and forceParticlesOnStage goes straight to ParticleAdd.
    /// </summary>
    public static void Stars(Vector2 pos, int count, float posVariance, Color end, Color variance, Vector2 speed, float scaleRatio = 1f, bool forceParticlesOnStage = false)
    {
        // Exact float comparison: only a speed of exactly (0, 0) counts as none.
        bool hasSpeed = speed.x != 0f || speed.y != 0f;
        for (int i = 0; i < count; i++)
        {
            FParticleDefinition particle = new FParticleDefinition("pstar4");
            particle.startColor = RandomUtils.RandomColor(end, variance);
            particle.endColor = end;

            if (hasSpeed)
            {
                particle.speedX = speed.x;
                particle.speedY = speed.y;
                particle.startRotation = particle.endRotation = 0;
            }
            else
            {
                particle.speedX = RXRandom.Range(-50f, 50f) * 1f;
                particle.speedY = RXRandom.Range(-10f, 50f) * 1f;
                particle.startRotation = RXRandom.Range(-180, 180);
                particle.endRotation = particle.startRotation;
            }
            
            particle.lifetime = RXRandom.Range(0.4f, 0.8f);
            particle.startScale = scaleRatio;
            particle.endScale = 0;
            particle.scaleEaseFunction = GoEaseExponential.EaseIn;

            particle.x = pos.x + RXRandom.Range(-posVariance, posVariance);
            particle.y = pos.y + RXRandom.Range(-posVariance, posVariance);

            Main.instance.currentPage.ParticleAdd(particle, forceParticlesOnStage);
        }
    }

    /// <summary>
    /// dir × 50 is added to the random speed, which biases the spread. Example: dir (1, 0) moves
    /// speedX from -50..50 to 0..100. Start and end scale are equal, so particles keep their size
    /// while they fade.
    /// </summary>
    public static void DustImpact(Vector2 pos, Vector2 dir, int count = 10, float posVariance = 0f, float scaleRatio = 1f)
    {
        Color col = new Color(0.5f, 0.5f, 0.5f, 0f);
        Color start = new Color(1f, 1f, 1f, 0.2f);
        Color end = new Color(1f, 1f, 1f, 0f);
        for (int i = 0; i < count; i++)
        {
            FParticleDefinition particle = new FParticleDefinition("psmoke0");
            particle.startColor = RandomUtils.RandomColor(start, col);
            particle.endColor = end;

            particle.speedX = RXRandom.Range(-50f, 50f) * 1f + dir.x * 50f;
            particle.speedY = RXRandom.Range(-10f, 50f) * 1f + dir.y * 50f;
            particle.startRotation = RXRandom.Range(-180,180);
            particle.endRotation = particle.startRotation;
            particle.lifetime = RXRandom.Range(0.5f, 2f) * 0.5f;
            particle.startScale = RXRandom.Range(1.5f, 5f) * 0.075f * scaleRatio;
            particle.endScale = particle.startScale;
            particle.scaleEaseFunction = GoEaseExponential.EaseIn;

            particle.x = pos.x + RXRandom.Range(-posVariance, posVariance);
            particle.y = pos.y + RXRandom.Range(-posVariance, posVariance);
            Main.instance.currentPage.ParticleAdd(particle);
        }
    }

    /// <summary>
    /// end is a struct copy: its RGB becomes the opaque start base, and only this local copy has
    /// its alpha set to 0 for the final color. The caller's Color is left unchanged.
    /// </summary>
    public static void StoneExplo(Vector2 pos, int count, float posVariance, Color end, float scaleRatio = 1f)
    {
        Color col = new Color(0.1f, 0.1f, 0.1f, 0f);
        Color start = new Color(end.r, end.g, end.b, 1f);
        end.a = 0f;
        for (int i = 0; i < count; i++)
        {
            FParticleDefinition particle;
            // Equal odds between two element names.
            if (RXRandom.Float() < 0.5f)
                particle = new FParticleDefinition("pstone0");
            else
                particle = new FParticleDefinition("pstone1");
            particle.startColor = RandomUtils.RandomColor(start, col);
            particle.endColor = end;

            // Each axis gets a magnitude of 75 to 150 with its own random sign, so no particle is
            // slow along either axis. Example: magnitudes 100 and 80 with signs + and - give a
            // speed of (100, -80).
            particle.speedX = RXRandom.Range(75f, 150f) * (RXRandom.Float() < 0.5f ? 1f : -1f);
            particle.speedY = RXRandom.Range(75f, 150f) * (RXRandom.Float() < 0.5f ? 1f : -1f);
            particle.startRotation = RXRandom.Range(-180, 180);
            particle.endRotation = RXRandom.Range(-180, 180);
            particle.endRotation = particle.startRotation;
            particle.lifetime = RXRandom.Range(0.5f, 2f) * 0.4f;
            particle.startScale = RXRandom.Range(1.5f, 5f) * 0.33f * scaleRatio;
            particle.endScale = 0;
            particle.scaleEaseFunction = GoEaseExponential.EaseIn;
            // The color also eases in, so most of the fade to the transparent end color comes late
            // in the lifetime.
            particle.colorEaseFunction = GoEaseExponential.EaseIn;

            particle.x = pos.x + RXRandom.Range(-posVariance, posVariance);
            particle.y = pos.y + RXRandom.Range(-posVariance, posVariance);
            Main.instance.currentPage.ParticleAdd(particle);
        }
    }

    /// <summary>
    /// Default posVariance is 10 here. Particles start as half-alpha white, keep a constant size
    /// and drift mostly upward (speedY -20 to 60).
    /// </summary>
    public static void Dust (Vector2 pos, int count = 10, float posVariance = 10f, float scaleRatio = 1f)
    {
        Color col = new Color(0.1f, 0.1f, 0.1f, 0f);
        Color start = new Color(1f, 1f, 1f, 0.5f);
        Color end = new Color(1f, 1f, 1f, 0f);
        for (int i = 0; i < count; i++)
        {
            FParticleDefinition particle = new FParticleDefinition("pmeteor");
            particle.startColor = RandomUtils.RandomColor(start, col);
            particle.endColor = end;

            particle.speedX = RXRandom.Range(-50f, 50f) * 1f;
            particle.speedY = RXRandom.Range(-20f, 60f) * 1f;
            particle.startRotation = RXRandom.Range(-180, 180);
            particle.endRotation = particle.startRotation;
            particle.lifetime = RXRandom.Range(0.5f, 2f) * 0.5f;
            particle.startScale = RXRandom.Range(1.5f, 5f) * 0.2f * scaleRatio;
            particle.endScale = particle.startScale;
            particle.scaleEaseFunction = GoEaseExponential.EaseIn;

            particle.x = pos.x + RXRandom.Range(-posVariance, posVariance);
            particle.y = pos.y + RXRandom.Range(-posVariance, posVariance);
            Main.instance.currentPage.ParticleAdd(particle);
        }
    }

    /// <summary>
    /// x and y jitter are set separately, and particles are handed to ParticleGravtyAdd instead of
    /// ParticleAdd.
    /// </summary>
    public static void Coins(Vector2 pos, int count, float xPosVariance, float yPosVariance, Color end, float scaleRatio = 1f)
    {
        Color col = defaultCoinsVariance;
        for (int i = 0; i < count; i++)
        {
            FParticleDefinition particle = new FParticleDefinition("particle_gold");
            particle.startColor = RandomUtils.RandomColor(end, col);
            particle.endColor = end;
            // endColor is a struct field, so clearing its alpha changes only this particle's copy
            // and not the caller's end. Coins therefore always fade to transparent, whatever alpha
            // end has.
            particle.endColor.a = 0f;

            particle.speedX = RXRandom.Range(-50f, 50f) * 1.8f;
            particle.speedY = RXRandom.Range(-50f, 50f) * 1.8f;
            particle.startRotation = RXRandom.Range(-180,180);
            particle.endRotation = particle.startRotation;
            particle.lifetime = RXRandom.Range(0.5f, 2f) * 0.5f;
            particle.startScale = RXRandom.Range(1.5f, 5f) * 0.2f * scaleRatio;
            particle.endScale = particle.startScale;

            particle.x = pos.x + RXRandom.Range(-xPosVariance, xPosVariance);
            particle.y = pos.y + RXRandom.Range(-yPosVariance, yPosVariance);
            Main.instance.currentPage.ParticleGravtyAdd(particle);
        }
    }
}
