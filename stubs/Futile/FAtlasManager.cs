// Stand-in for Futile's FAtlasManager (Futile 2D framework): loads atlases from placeholder data
// files (Resources text `name width height` per line), registers fonts by name, and finds elements
// by name. "Futile_White" (16x16) is always there.
using System.Collections.Generic;
using UnityEngine;

public class FAtlasManager
{
    public const string WHITE_ELEMENT_NAME = "Futile_White";

    protected List<FAtlas> _atlases = new List<FAtlas>();
    protected Dictionary<string, FAtlasElement> _elementsByName = new Dictionary<string, FAtlasElement>();
    protected Dictionary<string, FFont> _fontsByName = new Dictionary<string, FFont>();

    public FAtlasManager()
    {
        FAtlas whiteAtlas = new FAtlas(WHITE_ELEMENT_NAME);
        whiteAtlas.AddElement(WHITE_ELEMENT_NAME, 16f, 16f);
        AddAtlas(whiteAtlas);
    }

    /// <summary>
    /// Reads the TextAsset Resources at atlasPath (no resource suffix) and adds its elements. An
    /// element name already known keeps its first definition. Loading the same path twice does
    /// nothing. Throws FutileException when there is no such resource.
    /// </summary>
    public FAtlas LoadAtlas(string atlasPath)
    {
        FAtlas existing = GetAtlasWithName(atlasPath);
        if (existing != null) return existing;

        TextAsset data = Resources.Load(atlasPath) as TextAsset;
        if (data == null) throw new FutileException("Couldn't find the atlas data file Resources/" + atlasPath);

        FAtlas atlas = new FAtlas(atlasPath);
        atlas.ReadData(data.text);
        AddAtlas(atlas);
        return atlas;
    }

    public FAtlas GetAtlasWithName(string atlasName)
    {
        foreach (FAtlas atlas in _atlases)
        {
            if (atlas.name == atlasName) return atlas;
        }
        return null;
    }

    /// <summary>
    /// Registers a font by name; no file is read.
    /// </summary>
    public FFont LoadFont(string name, string elementName, string configPath, float offsetX, float offsetY)
    {
        FFont font = new FFont();
        _fontsByName[name] = font;
        return font;
    }

    /// <summary>
    /// Throws FutileException for a name no loaded atlas holds.
    /// </summary>
    public FAtlasElement GetElementWithName(string elementName)
    {
        FAtlasElement element;
        if (elementName != null && _elementsByName.TryGetValue(elementName, out element)) return element;
        throw new FutileException("Couldn't find element named '" + elementName + "'");
    }

    /// <summary>
    /// Throws FutileException for a font never loaded.
    /// </summary>
    public FFont GetFontWithName(string fontName)
    {
        FFont font;
        if (fontName != null && _fontsByName.TryGetValue(fontName, out font)) return font;
        throw new FutileException("Couldn't find font named '" + fontName + "'");
    }

    protected void AddAtlas(FAtlas atlas)
    {
        _atlases.Add(atlas);
        foreach (FAtlasElement element in atlas.elements)
        {
            if (!_elementsByName.ContainsKey(element.name)) _elementsByName.Add(element.name, element);
        }
    }
}
