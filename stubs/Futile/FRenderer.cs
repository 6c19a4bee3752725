// Stand-in for Futile's renderer (Futile 2D framework): nothing is drawn; Dump gives the visible
// nodes on the stage as text, one line each, depth-first from back to front.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;

public static class FRenderer
{
    /// <summary>
    /// One line per visible node under the stage: two spaces per depth (children of the stage at
    /// depth 0), the class name, then the element name for a sprite or the quoted text for a
    /// label, then the global position and the concatenated alpha, e.g.
    /// `  FSprite pictos/pause_day (-80.0, 210.5) alpha 0.5` or `FLabel "Back" (0.0, 0.0) alpha 1`.
    /// Invisible subtrees and nodes whose concatenated alpha is 0 are left out. A particle system
    /// lists its live particles below it as `Particle <element>`. Empty when Futile has no stage.
    /// </summary>
    public static string Dump()
    {
        StringBuilder builder = new StringBuilder();
        FStage stage = Futile.stage;
        if (stage == null || !stage.isVisible || stage.alpha <= 0f) return string.Empty;
        for (int i = 0; i < stage.GetChildCount(); i++)
        {
            DumpNode(builder, stage.GetChildAt(i), 0);
        }
        return builder.ToString();
    }

    private static void DumpNode(StringBuilder builder, FNode node, int depth)
    {
        if (!node.isVisible) return;
        float alpha = node.concatenatedAlpha;
        if (alpha <= 0f) return;

        builder.Append(' ', depth * 2);
        builder.Append(KindName(node.GetType()));
        FLabel label = node as FLabel;
        FSprite sprite = node as FSprite;
        if (label != null)
        {
            builder.Append(" \"").Append(label.text.Replace("\r", string.Empty).Replace("\n", "\\n")).Append('"');
        }
        else if (sprite != null && sprite.element != null)
        {
            builder.Append(' ').Append(sprite.element.name);
        }
        AppendPositionAndAlpha(builder, node.LocalToGlobal(Vector2.zero), alpha);

        FParticleSystem particleSystem = node as FParticleSystem;
        if (particleSystem != null)
        {
            foreach (FParticleSystem.Particle particle in particleSystem.particles)
            {
                float particleAlpha = alpha * particle.color.a;
                if (particleAlpha <= 0f) continue;
                builder.Append(' ', (depth + 1) * 2);
                builder.Append("Particle ").Append(particle.element != null ? particle.element.name : string.Empty);
                AppendPositionAndAlpha(builder, node.LocalToGlobal(new Vector2(particle.x, particle.y)), particleAlpha);
            }
        }

        FContainer container = node as FContainer;
        if (container != null)
        {
            for (int i = 0; i < container.GetChildCount(); i++)
            {
                DumpNode(builder, container.GetChildAt(i), depth + 1);
            }
        }
    }

    private static void AppendPositionAndAlpha(StringBuilder builder, Vector2 position, float alpha)
    {
        builder.Append(" (").Append(Format(position.x, "0.0")).Append(", ").Append(Format(position.y, "0.0")).Append(')');
        builder.Append(" alpha ").Append(Format(alpha, "0.##"));
        builder.Append('\n');
    }

    /// <summary>
    /// Invariant culture, rounded, never "-0".
    /// </summary>
    private static string Format(float value, string format)
    {
        string text = value.ToString(format, CultureInfo.InvariantCulture);
        if (text.StartsWith("-") && text.Trim('-', '0', '.').Length == 0) text = text.Substring(1);
        return text;
    }

    /// <summary>
    /// The class name without the generic arity (FSpriteTrail`1 gives FSpriteTrail).
    /// </summary>
    private static string KindName(Type type)
    {
        string name = type.Name;
        int tick = name.IndexOf('`');
        return tick >= 0 ? name.Substring(0, tick) : name;
    }
}
