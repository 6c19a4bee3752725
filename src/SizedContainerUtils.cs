using UnityEngine;

/// <summary>
/// Helpers for FSizedContainer nodes.
/// </summary>
public static class SizedContainerUtils
{
    /// <summary>
    /// Scales the node uniformly so its size fits in the rect less the margin on every side, and
    /// centres it in the rect. The rect is in the coordinates of the node's container. A node
    /// without size keeps its scale and is only centred.
    /// </summary>
    public static void Fit(FSizedContainer node, Rect rect, float margin)
    {
        float w = rect.width - margin * 2f;
        float h = rect.height - margin * 2f;
        if(w < 0f) w = 0f;
        if(h < 0f) h = 0f;

        if(node.width > 0f && node.height > 0f)
        {
            node.scale = Mathf.Min(w / node.width, h / node.height);
        }
        else if(node.width > 0f)
        {
            node.scale = w / node.width;
        }
        else if(node.height > 0f)
        {
            node.scale = h / node.height;
        }

        node.x = rect.x + rect.width * 0.5f;
        node.y = rect.y + rect.height * 0.5f;
    }

    /// <summary>
    /// Unscaled size of a node whose content is centred on its origin: a pseudo html text; zero for
    /// other nodes.
    /// </summary>
    internal static Vector2 SizeOf(FNode node)
    {
        FPseudoHtmlText text = node as FPseudoHtmlText;
        if(text != null) return new Vector2(text.width, text.height);
        return Vector2.zero;
    }
}
