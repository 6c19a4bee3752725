/*
 * Turns a pseudo-HTML string into a flat list of items (word labels, sprites, buttons, placed
 * containers, line breaks) and then lays them out in wrapped lines, with left floats. SetText
 * removes the old children, runs Parse and then Layout. Parse uses a style stack and a pending gap
 * and break only while it runs, and AddItem stamps each item with its align, gap, wrap flag and
 * character range. Layout measures every item, builds lines and float boxes from the top down,
 * sizes the box, places the items around its centre and ends with ApplyVisibility to cut text at
 * endVisibleCharIdx. While on stage, each Futile update lays out again when a placed container's
 * size has changed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// Horizontal alignment of the lines of a FPseudoHtmlText.
/// </summary>
public enum PseudoHtmlTextAlign
{
    Left,
    Center,
    Right
}

/// <summary>
/// Pseudo-HTML text for Futile: words, sprites, buttons and sized containers laid out in lines
/// within a maximum width (word wrap). The text is centred on its origin; width and height are the
/// laid-out size.
///
/// Tags:
/// - style: text-color='#RRGGBB', text-scale, text-alpha, align='left|center|right'; styles
///   nest, scales and alphas multiply. The align of a line is the one of its first item.
/// - br: ends the line (an empty line takes the height of a line of text). A newline does the same.
/// - break: ends the line if it holds something, and moves below the floating items.
/// - fsprite: src, width, height (points or % of the max width), scale, float='left'.
/// - fcontainer: tag (matches FSizedContainer.tag of the given list), width, height, float.
/// - fbutton: src, down, sound, scale, width, height, color-down, label, label-scale,
///   label-kerningoffset, label-heightoffset, action, data, float.
/// - fslicebutton: src, down, sound, label, label-font, label-scale, label-color-down,
///   label-kerningoffset, label-heightoffset, label-margin-x, label-margin-y, action, data.
/// Attribute values are in single quotes. On release, a button with action='X' data='D' calls
/// the public method X of the action target (instance or static) with D.
///
/// Spaces are kept (three spaces are three space widths) but dropped at line starts; lines only
/// wrap where there is a space. endVisibleCharIdx shows the text up to a character index (typing
/// effect); each sprite, button or container counts as one character.
/// </summary>
public class FPseudoHtmlText : FContainer
{
    /// <summary>
    /// Word is one label. Node is a sprite, button or container. LineBreak (br or newline) always
    /// ends the line. Break ends only a line that holds something, and also moves below the floats.
    /// </summary>
    protected enum ItemKind
    {
        Word,
        Node,
        LineBreak,
        Break
    }

    /// <summary>
    /// Only left floats exist; items with None flow inline in the lines.
    /// </summary>
    protected enum FloatSide
    {
        None,
        Left
    }

    /// <summary>
    /// One level of the style stack. Clone gives a new level that starts from its parent's values,
    /// so nested tags build on what encloses them.
    /// </summary>
    protected class Style
    {
        public Color color = Color.white;
        public float scale = 1f;
        public float alpha = 1f;
        public PseudoHtmlTextAlign align;

        public Style Clone()
        {
            Style s = new Style();
            s.color = color;
            s.scale = scale;
            s.alpha = alpha;
            s.align = align;
            return s;
        }
    }

    protected class Item
    {
        public ItemKind kind;
        public PseudoHtmlTextAlign align;
        /// <summary>
        /// True when whitespace came before the item. Layout only wraps before items that have it
        /// set.
        /// </summary>
        public bool breakBefore;
        /// <summary>
        /// Width of the spaces before the item, each one scaled by the style in effect where that
        /// space stood. It is skipped when the item starts a line.
        /// </summary>
        public float gap;
        /// <summary>
        /// Set for break items: the line height times the scale in effect, used when a br ends an
        /// empty line.
        /// </summary>
        public float emptyLineHeight;
        public FloatSide floatSide;

        // Words
        public FLabel label;
        public string word;
        public float wordWidth;
        public float wordHeight;
        /// <summary>
        /// Left edge set by Place; ApplyVisibility uses it to keep a cut word aligned on its left
        /// edge.
        /// </summary>
        public float left;

        // Nodes
        public FNode node;
        public FSizedContainer sizedContainer;
        /// <summary>
        /// Unscaled size of the node. It is read again at each Measure, so later size changes of
        /// the node are picked up.
        /// </summary>
        public Func<Vector2> baseSize;
        public string widthAttr;
        public string heightAttr;
        /// <summary>
        /// NaN means the tag had no scale attribute.
        /// </summary>
        public float scaleAttr = float.NaN;
        /// <summary>
        /// Base size seen at the last Measure; HandleUpdate compares it with the container's
        /// current size.
        /// </summary>
        public float lastBaseWidth;
        public float lastBaseHeight;

        /// <summary>
        /// Position of the item's first character in the running count. charLength is the word
        /// length, 1 for nodes and 0 for breaks.
        /// </summary>
        public int charStart;
        public int charLength;

        // Laid out size
        public float w;
        public float h;
    }

    protected class Line
    {
        public List<Item> items = new List<Item>();
        /// <summary>
        /// Distance from the top of the text box, growing downward.
        /// </summary>
        public float top;
        public float width;
        public float height;
        /// <summary>
        /// Room taken on the left by the floats beside this line's top; the line's items start
        /// after it.
        /// </summary>
        public float leftInset;
    }

    protected class FloatBox
    {
        public Item item;
        public float top;
        /// <summary>
        /// offset is the float's left edge from the content's left side, and top is its distance
        /// from the box top.
        /// </summary>
        public float offset;
    }

    protected string _fontName;
    protected string _text;
    protected FTextParams _textParams;
    protected List<FSizedContainer> _containers;
    protected float _maxWidth;
    protected PseudoHtmlTextAlign _align;
    protected float _lineSpacing;
    protected object _actionTarget;

    protected float _width;
    protected float _height;
    protected int _charCount;
    /// <summary>
    /// int.MaxValue shows every character until a smaller index is set.
    /// </summary>
    protected int _endVisibleCharIdx = int.MaxValue;

    protected List<Item> _items = new List<Item>();
    /// <summary>
    /// Measured at scale 1 by MeasureFont; styles multiply them by their scale.
    /// </summary>
    protected float _spaceWidth;
    protected float _lineHeight;
    /// <summary>
    /// Set after the first parse, so that SetText can skip parsing when it gets the same text
    /// again.
    /// </summary>
    protected bool _built;

    // Parsing state
    protected Stack<Style> _styles;
    protected float _pendingGap;
    protected bool _pendingBreak;
    /// <summary>
    /// Containers already placed in this parse, so two fcontainer tags with the same tag take two
    /// different containers.
    /// </summary>
    protected List<FSizedContainer> _usedContainers = new List<FSizedContainer>();

    public FPseudoHtmlText(string fontName, string text, FTextParams textParams, float maxWidth,
        PseudoHtmlTextAlign align, float lineSpacing, object actionTarget) :
    this(fontName, text, textParams, null, maxWidth, align, lineSpacing, actionTarget)
    {

    }

    /// <summary>
    /// lineSpacing is added between two lines (negative packs them). The containers are placed by
    /// the fcontainer tags; actionTarget receives the buttons' actions.
    /// </summary>
    public FPseudoHtmlText(string fontName, string text, FTextParams textParams, List<FSizedContainer> containers,
        float maxWidth, PseudoHtmlTextAlign align, float lineSpacing, object actionTarget)
    {
        _fontName = fontName;
        _textParams = textParams;
        _containers = containers;
        _maxWidth = maxWidth;
        _align = align;
        _lineSpacing = lineSpacing;
        _actionTarget = actionTarget;
        SetText(text);
    }

    public float width
    {
        get { return _width; }
    }

    public float height
    {
        get { return _height; }
    }

    /// <summary>
    /// Number of characters of the words, plus one for each sprite, button or container.
    /// </summary>
    public int charCount
    {
        get { return _charCount; }
    }

    /// <summary>
    /// Characters from this index on are hidden. Everything shows by default.
    /// </summary>
    public int endVisibleCharIdx
    {
        // Clamped to charCount, so the default int.MaxValue reads back as charCount.
        get { return Math.Min(_endVisibleCharIdx, _charCount); }
        set
        {
            _endVisibleCharIdx = value;
            // Only visibility changes here; positions stay, so a typing effect grows the text in
            // place.
            ApplyVisibility();
        }
    }

    /// <summary>
    /// Sets the wrap width. Lays out again when it changes.
    /// </summary>
    public void SetMaxWidth(float maxWidth)
    {
        // Layout depends on the max width both for wrapping and for widths given in percent.
        if(maxWidth != _maxWidth)
        {
            _maxWidth = maxWidth;
            Layout();
        }
    }

    /// <summary>
    /// Replaces the content and lays it out. The same text again is only laid out again.
    /// </summary>
    public void SetText(string text)
    {
        if(text == null)
        {
            text = string.Empty;
        }
        // With the same text the items are kept, and only their sizes and positions are computed
        // again.
        if(_built && text == _text)
        {
            Layout();
            return;
        }
        _text = text;
        // Clear must come before Parse so the old labels and nodes are no longer children.
        Clear();
        Parse(text);
        _built = true;
        Layout();
    }

    public override void HandleAddedToStage()
    {
        base.HandleAddedToStage();
        // Subscribes only while on stage; it is removed again in HandleRemovedFromStage.
        Futile.instance.SignalUpdate += HandleUpdate;
    }

    public override void HandleRemovedFromStage()
    {
        Futile.instance.SignalUpdate -= HandleUpdate;
        base.HandleRemovedFromStage();
    }

    /// <summary>
    /// Lays out again when a placed container changed its size (FLayoutContainers size themselves
    /// on the update after their creation).
    /// </summary>
    protected void HandleUpdate()
    {
        foreach(Item item in _items)
        {
            // Only containers that are still children of this text count; one moved to another
            // parent no longer triggers a layout.
            if(item.sizedContainer != null && item.sizedContainer.container == this)
            {
                if(item.sizedContainer.width != item.lastBaseWidth || item.sizedContainer.height != item.lastBaseHeight)
                {
                    // One layout is enough: it measures every item again and refreshes all their
                    // lastBase sizes.
                    Layout();
                    return;
                }
            }
        }
    }

    protected void Clear()
    {
        foreach(Item item in _items)
        {
            // Word items hold their label, node items their node.
            FNode node = item.node != null ? item.node : item.label;
            if(node != null && node.container == this)
            {
                // Containers from the given list are removed too, so a later parse can place them
                // again.
                RemoveChild(node);
            }
        }
        _items.Clear();
        _usedContainers.Clear();
        _charCount = 0;
    }

    //_____________________________________________________
    // Parsing

    protected void Parse(string html)
    {
        MeasureFont();

        Style root = new Style();
        root.align = _align;
        _styles = new Stack<Style>();
        _styles.Push(root);
        _pendingGap = 0f;
        _pendingBreak = false;

        StringBuilder word = new StringBuilder();
        int i = 0;
        while(i < html.Length)
        {
            char c = html[i];
            // '<' starts a tag only when a letter or '/' follows it; in "a < b" or "<3" it stays
            // text.
            if(c == '<' && i + 1 < html.Length && (char.IsLetter(html[i + 1]) || html[i + 1] == '/'))
            {
                FlushWord(word);
                // An unclosed tag runs to the end of the text.
                int end = html.IndexOf('>', i);
                if(end < 0)
                {
                    end = html.Length;
                }
                HandleTag(html.Substring(i + 1, end - i - 1));
                i = end + 1;
                continue;
            }
            // A newline ends the line just like br. A carriage return is skipped, so a CRLF gives
            // one break only.
            if(c == '\n')
            {
                FlushWord(word);
                AddLineBreak(ItemKind.LineBreak);
            }
            else if(c == '\r')
            {
            }
            else if(char.IsWhiteSpace(c))
            {
                FlushWord(word);
                // Every whitespace character adds one space width at the current scale, so runs of
                // spaces stay as wide as typed.
                _pendingGap += _spaceWidth * _styles.Peek().scale;
                // Any whitespace allows the line to wrap before the next inline item.
                _pendingBreak = true;
            }
            else
            {
                word.Append(c);
            }
            i++;
        }
        FlushWord(word);
        _styles = null;
    }

    /// <summary>
    /// Width of a space and height of a line at scale 1 for the font.
    /// </summary>
    protected void MeasureFont()
    {
        // The width difference between "A A" and "AA" gives the width of a space, kerning
        // included; for example 30 minus 22 gives 8.
        FLabel probe = new FLabel(_fontName, "A A", _textParams);
        float withSpace = probe.textRect.width;
        _lineHeight = probe.textRect.height;
        probe.text = "AA";
        _spaceWidth = withSpace - probe.textRect.width;
        if(_spaceWidth <= 0f)
        {
            // Falls back to a quarter of the line height when the font gives a space no width.
            _spaceWidth = _lineHeight * 0.25f;
        }
    }

    protected void FlushWord(StringBuilder word)
    {
        if(word.Length == 0)
        {
            return;
        }
        Style style = _styles.Peek();
        Item item = new Item();
        item.kind = ItemKind.Word;
        item.word = word.ToString();
        // Empties the builder, which Parse keeps using for the next word.
        word.Length = 0;
        item.label = new FLabel(_fontName, item.word, _textParams);
        item.label.color = style.color;
        item.label.alpha = style.alpha;
        item.label.scale = style.scale;
        // textRect is unscaled, so the style scale is applied by hand to get the laid-out size.
        item.wordWidth = item.label.textRect.width * style.scale;
        item.wordHeight = item.label.textRect.height * style.scale;
        item.charLength = item.word.Length;
        AddChild(item.label);
        AddItem(item);
    }

    protected void AddItem(Item item)
    {
        // Every item, breaks included, takes the align of the style in effect; a line's align
        // comes from its first item.
        item.align = _styles.Peek().align;
        // Floating items leave the spaces before them to the next inline item.
        if(item.floatSide == FloatSide.None)
        {
            item.gap = _pendingGap;
            item.breakBefore = _pendingBreak;
            _pendingGap = 0f;
            _pendingBreak = false;
        }
        // Nodes take one character and breaks none, so charStart counts only the visible
        // characters before the item.
        item.charStart = _charCount;
        _charCount += item.charLength;
        _items.Add(item);
    }

    protected void AddLineBreak(ItemKind kind)
    {
        Item item = new Item();
        item.kind = kind;
        // A br inside a scaled style makes an empty line of that scaled height.
        item.emptyLineHeight = _lineHeight * _styles.Peek().scale;
        AddItem(item);
    }

    protected void HandleTag(string content)
    {
        content = content.Trim();
        if(content.StartsWith("/"))
        {
            // Only a closing style tag pops, and the root style is never popped; other closing
            // tags are ignored.
            if(content.Substring(1).Trim().ToLowerInvariant() == "style" && _styles.Count > 1)
            {
                _styles.Pop();
            }
            return;
        }
        // A self-closing slash, as in "<br/>", is dropped before the name is read.
        if(content.EndsWith("/"))
        {
            content = content.Substring(0, content.Length - 1);
        }
        int nameEnd = 0;
        while(nameEnd < content.Length && !char.IsWhiteSpace(content[nameEnd]))
        {
            nameEnd++;
        }
        string name = content.Substring(0, nameEnd).ToLowerInvariant();
        Dictionary<string, string> attrs = ParseAttributes(content.Substring(nameEnd));

        // Unknown tag names add nothing.
        switch(name)
        {
            case "style":
                PushStyle(attrs);
                break;
            case "br":
                AddLineBreak(ItemKind.LineBreak);
                break;
            case "break":
                AddLineBreak(ItemKind.Break);
                break;
            case "fsprite":
                AddSprite(attrs);
                break;
            case "fcontainer":
                AddSizedContainer(attrs);
                break;
            case "fbutton":
                AddButton(attrs);
                break;
            case "fslicebutton":
                AddSliceButton(attrs);
                break;
        }
    }

    /// <summary>
    /// name='value' pairs; anything else between them is skipped.
    /// </summary>
    protected static Dictionary<string, string> ParseAttributes(string s)
    {
        Dictionary<string, string> attrs = new Dictionary<string, string>();
        int i = 0;
        while(i < s.Length)
        {
            // Skips every character that cannot start a name: spaces, quotes, stray symbols.
            if(!(char.IsLetterOrDigit(s[i]) || s[i] == '-' || s[i] == '_'))
            {
                i++;
                continue;
            }
            int nameStart = i;
            while(i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '-' || s[i] == '_'))
            {
                i++;
            }
            string name = s.Substring(nameStart, i - nameStart).ToLowerInvariant();
            while(i < s.Length && char.IsWhiteSpace(s[i]))
            {
                i++;
            }
            // A name without '=' records nothing.
            if(i >= s.Length || s[i] != '=')
            {
                continue;
            }
            i++;
            while(i < s.Length && char.IsWhiteSpace(s[i]))
            {
                i++;
            }
            // Only single-quoted values are recorded.
            if(i >= s.Length || s[i] != '\'')
            {
                continue;
            }
            // An unclosed quote takes the rest of the tag as its value.
            int end = s.IndexOf('\'', i + 1);
            if(end < 0)
            {
                end = s.Length;
            }
            // When a name appears twice, the later value wins.
            attrs[name] = s.Substring(i + 1, end - i - 1);
            i = end + 1;
        }
        return attrs;
    }

    protected void PushStyle(Dictionary<string, string> attrs)
    {
        Style style = _styles.Peek().Clone();
        string value;
        if(attrs.TryGetValue("text-color", out value))
        {
            style.color = ParseColor(value, style.color);
        }
        if(attrs.TryGetValue("text-scale", out value))
        {
            // Scales multiply: text-scale='2' inside a style with scale 0.5 gives 1.
            style.scale *= ParseFloat(value, 1f);
        }
        if(attrs.TryGetValue("text-alpha", out value))
        {
            style.alpha *= ParseFloat(value, 1f);
        }
        if(attrs.TryGetValue("align", out value))
        {
            // An unknown align value keeps the parent's align.
            switch(value.Trim().ToLowerInvariant())
            {
                case "left":
                    style.align = PseudoHtmlTextAlign.Left;
                    break;
                case "center":
                    style.align = PseudoHtmlTextAlign.Center;
                    break;
                case "right":
                    style.align = PseudoHtmlTextAlign.Right;
                    break;
            }
        }
        _styles.Push(style);
    }

    protected Item NewNodeItem(FNode node, Dictionary<string, string> attrs)
    {
        Item item = new Item();
        item.kind = ItemKind.Node;
        item.node = node;
        item.charLength = 1;
        string value;
        // TryGetValue leaves the field null when the attribute is missing, which ParseLength reads
        // as no value.
        attrs.TryGetValue("width", out item.widthAttr);
        attrs.TryGetValue("height", out item.heightAttr);
        if(attrs.TryGetValue("scale", out value))
        {
            // An unparsable scale gives 1.
            item.scaleAttr = ParseFloat(value, 1f);
        }
        if(attrs.TryGetValue("float", out value) && value.Trim().ToLowerInvariant() == "left")
        {
            item.floatSide = FloatSide.Left;
        }
        return item;
    }

    protected void AddSprite(Dictionary<string, string> attrs)
    {
        string src = GetAttr(attrs, "src", null);
        if(src == null)
        {
            return;
        }
        FSprite sprite = new FSprite(src);
        Item item = NewNodeItem(sprite, attrs);
        // Read at each Measure, so a change of the sprite's element shows at the next layout.
        item.baseSize = () => new Vector2(sprite.textureRect.width, sprite.textureRect.height);
        AddChild(sprite);
        AddItem(item);
    }

    protected void AddSizedContainer(Dictionary<string, string> attrs)
    {
        if(_containers == null)
        {
            return;
        }
        string tag = GetAttr(attrs, "tag", string.Empty).Trim();
        FSizedContainer found = null;
        foreach(FSizedContainer c in _containers)
        {
            // The tag is compared as an invariant-culture string of FSizedContainer.tag; the first
            // unused match in list order wins.
            if(c != null && !_usedContainers.Contains(c) && Convert.ToString(c.tag, CultureInfo.InvariantCulture) == tag)
            {
                found = c;
                break;
            }
        }
        if(found == null)
        {
            return;
        }
        _usedContainers.Add(found);
        Item item = NewNodeItem(found, attrs);
        item.sizedContainer = found;
        item.baseSize = () => new Vector2(found.width, found.height);
        // Adding it makes the container a child of this text.
        AddChild(found);
        AddItem(item);
    }

    protected void AddButton(Dictionary<string, string> attrs)
    {
        string src = GetAttr(attrs, "src", null);
        if(src == null)
        {
            return;
        }
        // Without a down attribute the pressed state uses the same element.
        FButton button = new FButton(src, GetAttr(attrs, "down", src), null, GetAttr(attrs, "sound", null));
        if(attrs.ContainsKey("color-down"))
        {
            // The up color stays white; only the down color comes from the tag.
            button.SetColors(Color.white, ParseColor(GetAttr(attrs, "color-down", null), Color.white));
        }

        FLabel label = null;
        float labelScale = ParseFloat(GetAttr(attrs, "label-scale", null), 1f);
        string labelText = GetAttr(attrs, "label", null);
        if(labelText != null)
        {
            label = new FLabel(_fontName, labelText, LabelParams(attrs));
            label.scale = labelScale;
            // The label takes the text color of the style in effect.
            label.color = _styles.Peek().color;
            button.AddChild(label);
        }

        Item item = NewNodeItem(button, attrs);
        // The button's size is the larger of its sprite and its scaled label in each direction.
        item.baseSize = () =>
        {
            float w = button.sprite.textureRect.width;
            float h = button.sprite.textureRect.height;
            if(label != null)
            {
                w = Math.Max(w, label.textRect.width * labelScale);
                h = Math.Max(h, label.textRect.height * labelScale);
            }
            return new Vector2(w, h);
        };

        string action = GetAttr(attrs, "action", null);
        string data = GetAttr(attrs, "data", null);
        if(action != null)
        {
            // The handler keeps this tag's action and data, so each button calls with its own
            // values.
            button.SignalRelease += b => CallAction(action, data);
        }
        AddChild(button);
        AddItem(item);
    }

    protected void AddSliceButton(Dictionary<string, string> attrs)
    {
        string src = GetAttr(attrs, "src", null);
        if(src == null)
        {
            return;
        }
        // The 64 by 64 start size is replaced by SetSizeOrScale below.
        FSliceButton button = new FSliceButton(64, 64, src, GetAttr(attrs, "down", src), Color.white, Color.white, GetAttr(attrs, "sound", null));

        float w = 64f;
        float h = 64f;
        string labelText = GetAttr(attrs, "label", null);
        if(labelText != null)
        {
            float labelScale = ParseFloat(GetAttr(attrs, "label-scale", null), 1f);
            button.AddLabelA(GetAttr(attrs, "label-font", _fontName), labelText, LabelParams(attrs));
            button.labelA.scale = labelScale;
            Color labelUp = _styles.Peek().color;
            button.SetLabelColors(labelUp, ParseColor(GetAttr(attrs, "label-color-down", null), labelUp));
            // The size is the scaled label plus a margin on each side; a 100 wide label at scale
            // 0.5 with label-margin-x='10' gives 50 + 20 = 70.
            w = button.labelA.textRect.width * labelScale + 2f * ParseFloat(GetAttr(attrs, "label-margin-x", null), 0f);
            h = button.labelA.textRect.height * labelScale + 2f * ParseFloat(GetAttr(attrs, "label-margin-y", null), 0f);
        }
        button.SetSizeOrScale(w, h);

        Item item = NewNodeItem(button, attrs);
        item.baseSize = () => new Vector2(button.width, button.height);

        string action = GetAttr(attrs, "action", null);
        string data = GetAttr(attrs, "data", null);
        if(action != null)
        {
            button.SignalRelease += b => CallAction(action, data);
        }
        AddChild(button);
        AddItem(item);
    }

    protected FTextParams LabelParams(Dictionary<string, string> attrs)
    {
        // Without label offsets the labels share the text's own params.
        if(!attrs.ContainsKey("label-kerningoffset") && !attrs.ContainsKey("label-heightoffset"))
        {
            return _textParams;
        }
        FTextParams p = new FTextParams();
        // Each offset not given takes the text's value, or 0 without text params.
        p.kerningOffset = ParseFloat(GetAttr(attrs, "label-kerningoffset", null), _textParams != null ? _textParams.kerningOffset : 0f);
        p.lineHeightOffset = ParseFloat(GetAttr(attrs, "label-heightoffset", null), _textParams != null ? _textParams.lineHeightOffset : 0f);
        return p;
    }

    /// <summary>
    /// Calls the public method named action of the action target (instance or static) with data.
    /// </summary>
    protected void CallAction(string action, string data)
    {
        if(_actionTarget == null)
        {
            return;
        }
        // FlattenHierarchy lets inherited static methods be found as well. A static method is
        // invoked with no instance, an instance one on the target.
        MethodInfo method = _actionTarget.GetType().GetMethod(action, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy);
        method.Invoke(method.IsStatic ? null : _actionTarget, new object[] { data });
    }

    //_____________________________________________________
    // Layout

    /// <summary>
    /// Wraps and places the items within the max width.
    /// </summary>
    public void Layout()
    {
        // Sizes are measured first, since nodes may have changed since the last layout.
        foreach(Item item in _items)
        {
            Measure(item);
        }

        List<Line> lines = new List<Line>();
        List<FloatBox> floats = new List<FloatBox>();
        List<Item> pendingFloats = new List<Item>();
        // The first line starts at the top, at 0.
        Line line = NewLine(0f, floats, pendingFloats);

        int i = 0;
        while(i < _items.Count)
        {
            Item item = _items[i];
            if(item.kind == ItemKind.LineBreak)
            {
                // An empty line takes the br's height; a br after content keeps the content's
                // height.
                if(line.items.Count == 0)
                {
                    line.height = Math.Max(line.height, item.emptyLineHeight);
                }
                lines.Add(line);
                // The next line starts below this one plus the spacing: a line at 0 with height 20
                // and spacing 4 gives 24.
                line = NewLine(line.top + line.height + _lineSpacing, floats, pendingFloats);
                i++;
                continue;
            }
            if(item.kind == ItemKind.Break)
            {
                // Break also moves below the bottom of every float placed so far.
                float y = line.top;
                if(line.items.Count > 0)
                {
                    lines.Add(line);
                    y = line.top + line.height + _lineSpacing;
                }
                foreach(FloatBox f in floats)
                {
                    y = Math.Max(y, f.top + f.item.h + _lineSpacing);
                }
                line = NewLine(y, floats, pendingFloats);
                i++;
                continue;
            }
            if(item.floatSide != FloatSide.None)
            {
                // A float goes on this line when the line is empty or the float still fits;
                // otherwise it waits for the next line.
                if(line.items.Count == 0 || line.width + item.w <= _maxWidth - line.leftInset)
                {
                    PlaceFloat(item, line, floats);
                }
                else
                {
                    pendingFloats.Add(item);
                }
                i++;
                continue;
            }

            // A chunk is a run of inline items with no space between them: lines only wrap between
            // chunks.
            int j = i + 1;
            float chunkWidth = item.w;
            // The chunk runs over the following inline items that have no space before them; a
            // float or a break ends it.
            while(j < _items.Count && IsInline(_items[j]) && !_items[j].breakBefore)
            {
                chunkWidth += _items[j].w;
                j++;
            }
            // A line that already holds items wraps before a chunk that does not fit; on an empty
            // line a chunk wider than the max width stays and sticks out.
            if(line.items.Count > 0 && line.width + item.gap + chunkWidth > _maxWidth - line.leftInset)
            {
                lines.Add(line);
                line = NewLine(line.top + line.height + _lineSpacing, floats, pendingFloats);
            }
            for(int k = i; k < j; k++)
            {
                Item it = _items[k];
                // The gap counts only between items, so spaces at a line start take no room.
                if(line.items.Count > 0)
                {
                    line.width += it.gap;
                }
                line.items.Add(it);
                line.width += it.w;
                line.height = Math.Max(line.height, it.h);
            }
            i = j;
        }
        if(line.items.Count > 0)
        {
            lines.Add(line);
        }
        // Floats that never found room go on their own line at the end.
        if(pendingFloats.Count > 0)
        {
            float y = 0f;
            if(lines.Count > 0)
            {
                Line last = lines[lines.Count - 1];
                y = last.top + last.height + _lineSpacing;
            }
            // NewLine here only places the waiting floats; the line it returns is not used.
            NewLine(y, floats, pendingFloats);
        }

        // Size
        float contentWidth = 0f;
        float contentHeight = 0f;
        foreach(Line l in lines)
        {
            // A line's width includes the room of the floats on its left.
            contentWidth = Math.Max(contentWidth, l.leftInset + l.width);
            contentHeight = Math.Max(contentHeight, l.top + l.height);
        }
        foreach(FloatBox f in floats)
        {
            contentWidth = Math.Max(contentWidth, f.offset + f.item.w);
            contentHeight = Math.Max(contentHeight, f.top + f.item.h);
        }
        _width = contentWidth;
        _height = contentHeight;

        // Positions: the origin is the centre of the laid out box.
        float left = -_width * 0.5f;
        float top = _height * 0.5f;
        foreach(Line l in lines)
        {
            if(l.items.Count == 0)
            {
                continue;
            }
            float from = l.leftInset;
            // Alignment is within the laid-out width, not the max width. Centring a 100 wide line
            // with no inset in a 200 wide box starts it at 50.
            float to = _width;
            float x = from;
            switch(l.items[0].align)
            {
                case PseudoHtmlTextAlign.Center:
                    x = from + (to - from - l.width) * 0.5f;
                    break;
                case PseudoHtmlTextAlign.Right:
                    x = to - l.width;
                    break;
            }
            // y grows upward: the box top is at half the height and a line's centre sits half its
            // height below its top.
            float y = top - l.top - l.height * 0.5f;
            for(int k = 0; k < l.items.Count; k++)
            {
                Item it = l.items[k];
                if(k > 0)
                {
                    x += it.gap;
                }
                Place(it, left + x, y);
                x += it.w;
            }
        }
        foreach(FloatBox f in floats)
        {
            // Each float is placed by its own top, not by a line.
            Place(f.item, left + f.offset, top - f.top - f.item.h * 0.5f);
        }

        // Place puts every label at its full width; ApplyVisibility cuts the words and moves them
        // back to their left edges.
        ApplyVisibility();
    }

    protected static bool IsInline(Item item)
    {
        // Floats and breaks are not inline, so they end chunks.
        return (item.kind == ItemKind.Word || item.kind == ItemKind.Node) && item.floatSide == FloatSide.None;
    }

    /// <summary>
    /// Sizes a node from its width, height and scale attributes and records its laid out size.
    /// </summary>
    protected void Measure(Item item)
    {
        if(item.kind == ItemKind.Word)
        {
            item.w = item.wordWidth;
            item.h = item.wordHeight;
            return;
        }
        if(item.kind != ItemKind.Node)
        {
            return;
        }
        Vector2 size = item.baseSize();
        item.lastBaseWidth = size.x;
        item.lastBaseHeight = size.y;
        FNode node = item.node;
        float w = ParseLength(item.widthAttr, float.NaN);
        float h = ParseLength(item.heightAttr, float.NaN);
        bool hasW = !float.IsNaN(w);
        bool hasH = !float.IsNaN(h);
        // Both width and height stretch the node on each axis separately.
        if(hasW && hasH)
        {
            node.scaleX = size.x != 0f ? w / size.x : 1f;
            node.scaleY = size.y != 0f ? h / size.y : 1f;
        }
        else if(hasW)
        {
            // A single size keeps the aspect ratio: width='50%' with a max width of 400 gives 200,
            // so a 100 wide base gets scale 2. A zero base size leaves scale 1.
            node.scale = size.x != 0f ? w / size.x : 1f;
        }
        else if(hasH)
        {
            node.scale = size.y != 0f ? h / size.y : 1f;
        }
        else if(!float.IsNaN(item.scaleAttr))
        {
            // scale counts only without width and height. Without any of them the node keeps the
            // scale it has.
            node.scale = item.scaleAttr;
        }
        // The laid-out size is the base size times the absolute scale, so mirrored nodes still
        // take room.
        item.w = size.x * Math.Abs(node.scaleX);
        item.h = size.y * Math.Abs(node.scaleY);
    }

    /// <summary>
    /// A line starting at y (from the top): places the floats waiting for room, then takes the
    /// insets of the floats beside it.
    /// </summary>
    protected Line NewLine(float y, List<FloatBox> floats, List<Item> pendingFloats)
    {
        Line line = new Line();
        line.top = y;
        // The insets are taken before the waiting floats go in; each PlaceFloat then widens them.
        UpdateInsets(line, floats);
        foreach(Item item in pendingFloats)
        {
            PlaceFloat(item, line, floats);
        }
        pendingFloats.Clear();
        return line;
    }

    protected void PlaceFloat(Item item, Line line, List<FloatBox> floats)
    {
        FloatBox f = new FloatBox();
        f.item = item;
        // The float starts at the line's top and at the line's current inset, so floats on the
        // same line stand side by side.
        f.top = line.top;
        f.offset = line.leftInset;
        floats.Add(f);
        UpdateInsets(line, floats);
    }

    protected static void UpdateInsets(Line line, List<FloatBox> floats)
    {
        line.leftInset = 0f;
        foreach(FloatBox f in floats)
        {
            // A float pushes the lines whose top falls within its height, from its top down to
            // just before its bottom.
            if(line.top >= f.top && line.top < f.top + f.item.h)
            {
                line.leftInset = Math.Max(line.leftInset, f.offset + f.item.w);
            }
        }
    }

    /// <summary>
    /// Puts an item whose left edge is at x and vertical centre at y.
    /// </summary>
    protected void Place(Item item, float x, float y)
    {
        if(item.kind == ItemKind.Word)
        {
            item.left = x;
            // Node and label positions are centres, so half the width is added to the left edge.
            item.label.x = x + item.w * 0.5f;
            item.label.y = y;
        }
        else if(item.node != null)
        {
            item.node.x = x + item.w * 0.5f;
            item.node.y = y;
        }
    }

    /// <summary>
    /// Shows the characters before endVisibleCharIdx: words are cut, nodes show once reached.
    /// </summary>
    protected void ApplyVisibility()
    {
        foreach(Item item in _items)
        {
            // Visible characters are the end index minus charStart, clamped between 0 and
            // charLength: end 7, start 5, length 4 gives 2.
            int visible = Math.Max(0, Math.Min(_endVisibleCharIdx - item.charStart, item.charLength));
            if(item.kind == ItemKind.Word)
            {
                string shown = visible == item.charLength ? item.word : item.word.Substring(0, visible);
                if(item.label.text != shown)
                {
                    item.label.text = shown;
                }
                item.label.isVisible = visible > 0;
                // A cut word's width is measured after its text has changed, so that it stays on
                // its left edge.
                float shownWidth = visible == item.charLength ? item.w : item.label.textRect.width * item.label.scaleX;
                item.label.x = item.left + shownWidth * 0.5f;
            }
            else if(item.node != null)
            {
                item.node.isVisible = visible > 0;
            }
        }
    }

    //_____________________________________________________
    // Values

    protected static string GetAttr(Dictionary<string, string> attrs, string name, string defaultValue)
    {
        string value;
        return attrs.TryGetValue(name, out value) ? value : defaultValue;
    }

    protected static float ParseFloat(string s, float defaultValue)
    {
        if(s == null)
        {
            return defaultValue;
        }
        float f;
        // A comma is accepted as the decimal separator, and parsing ignores the culture.
        s = s.Trim().Replace(',', '.');
        if(float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
        {
            return f;
        }
        return defaultValue;
    }

    /// <summary>
    /// Points, or a percentage of the max width ("25%").
    /// </summary>
    protected float ParseLength(string s, float defaultValue)
    {
        if(s == null)
        {
            return defaultValue;
        }
        s = s.Trim();
        if(s.EndsWith("%"))
        {
            float p = ParseFloat(s.Substring(0, s.Length - 1), float.NaN);
            // A percentage is taken of the max width: '25%' of 400 gives 100.
            return float.IsNaN(p) ? defaultValue : _maxWidth * p / 100f;
        }
        return ParseFloat(s, defaultValue);
    }

    /// <summary>
    /// #RRGGBB.
    /// </summary>
    protected static Color ParseColor(string s, Color defaultValue)
    {
        if(s == null)
        {
            return defaultValue;
        }
        // The '#' is optional and the color always has alpha 1; anything but six hex digits gives
        // the default.
        s = s.Trim().TrimStart('#');
        uint v;
        if(s.Length != 6 || !uint.TryParse(s, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out v))
        {
            return defaultValue;
        }
        return new Color(((v >> 16) & 0xFF) / 255f, ((v >> 8) & 0xFF) / 255f, (v & 0xFF) / 255f, 1f);
    }
}
