/*
 * A modal panel with an optional title, pseudo-HTML text and up to two buttons, stacked vertically
 * over a sliced background. The public constructors store the data, build the nodes and request
 * layout. Layout recomputes the size from the screen aspect, stacks the title, text and buttons
 * downward from zero, then moves the content up by half the stack so it is centred. A button
 * release runs that button's action and then asks PopupManager to hide the popup; once Bye marks
 * the popup as exiting, later releases are ignored.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Popup : FLayoutContainer
{
    public static float margin = 10f;
    public static float contentMargin = 20f;
    public static float textMargin = 5f;
    public static float titleMargin = 10f;
    public static float buttonsMargin = 5f;

    protected string _title;
    protected string _text;
    public object userData;
    
    protected FContainer _content;
    protected FSliceButton _bg;
    protected string _fontFile;
    protected FLabel _fTitle;
    protected FPseudoHtmlText _fText;
    protected Action<Popup> _actionClose;
    protected List<ButtonData> _smallButtonsData = new List<ButtonData>();
    protected List<FSliceButton> _fButtons = new List<FSliceButton>();
    protected List<FSizedContainer> _listContainers;
    protected object _textActionTarget;

    protected bool _exiting;
    public bool outsideTapCancel = true;
    
    /// <summary>
    /// The cast null selects the listContainers overload.
    /// </summary>
    public Popup(string title, string text, string label0, string label1,
        Action<Popup> action0, Action<Popup> action1, Action<Popup> actionClose) :
    this(title, text, (List<FSizedContainer>)null, label0, label1, action0, action1, actionClose)
    {

    }

    public Popup(string title, string text, List<FSizedContainer> listContainers, string label0, string label1,
        Action<Popup> action0, Action<Popup> action1, Action<Popup> actionClose) :
    this(title, text, null, listContainers, label0, label1, action0, action1, actionClose)
    {
        
    }

    public Popup(string title, string text, object textActionTarget,
         List<FSizedContainer> listContainers, string label0, string label1,
        Action<Popup> action0, Action<Popup> action1, Action<Popup> actionClose)
    {
        _title = title;
        _text = text;
        _textActionTarget = textActionTarget;
        _listContainers = listContainers;

        // A button is created only for a non-null label; if only label1 is given, it becomes the
        // single button at index 0.
        if(label0 != null)
        {
            _smallButtonsData.Add(new ButtonData(label0, action0));
        }
        if(label1 != null)
        {
            _smallButtonsData.Add(new ButtonData(label1, action1));
        }

        _actionClose = actionClose;
        AddNodes();
        SetNeedLayout(false);
    }

    /// <summary>
    /// Only the background is built here; the button data is stored first so a later Init call
    /// creates the buttons with the other nodes.
    /// </summary>
    protected Popup(string label0, string label1,
        Action<Popup> action0, Action<Popup> action1, Action<Popup> actionClose)
    {
        if(label0 != null)
        {
            _smallButtonsData.Add(new ButtonData(label0, action0));
        }
        if(label1 != null)
        {
            _smallButtonsData.Add(new ButtonData(label1, action1));
        }

        _actionClose = actionClose;
        AddBg();
        SetNeedLayout(false);
    }

    public FPseudoHtmlText pseudoHtmlText
    {
        get { return _fText; }
    }

    public void Bye()
    {
        _exiting = true;
    }

    /// <summary>
    /// Each AddNodes call creates a new content container, text, title and button set; only the
    /// background is reused.
    /// </summary>
    protected void Init(string title, string text, List<FSizedContainer> listContainers)
    {
        _title = title;
        _text = text;
        _listContainers = listContainers;
        AddNodes();
    }

    public Action<Popup> actionClose
    {
        get
        {
            return _actionClose;
        }
    }

    public override void HandleAddedToStage()
    {
        Futile.screen.SignalResize += HandleResize;
        base.HandleAddedToStage();
    }

    public override void HandleRemovedFromStage()
    {
        Futile.screen.SignalResize -= HandleResize;
        base.HandleRemovedFromStage();
    }

    protected void HandleResize(bool wasOrientationChange)
    {
        SetNeedLayout(false);
    }

    protected virtual void AddBg()
    {
        if(_bg == null)
        {
            _bg = new FSliceButton(64, 64, "grid_bg_night", "grid_bg_night", Color.white, Color.white, null);
            AddChild(_bg);
        }
    }

    protected void AddNodes()
    {
        AddBg();

        // The font name comes from the background's atlas name, so the text uses a font from that
        // same atlas.
        _fontFile = _bg.sprite.element.atlas.name + "_helvetica48";
        
        _content = new FLayoutContainer();
        AddChild(_content);
        
        _fText = new FPseudoHtmlText(_fontFile, string.Empty, Config.pseudoHtmlTextParams, _listContainers, 0f, PseudoHtmlTextAlign.Center, 1f, _textActionTarget);
        _content.AddChild(_fText);
        
        _fTitle = new FLabel(_fontFile, string.Empty, Config.textParams);
        _content.AddChild(_fTitle);

        foreach(ButtonData bd in _smallButtonsData)
        {
            FSliceButton button = new FSliceButton(64, 64, "grid_bg_night", "grid_bg_day", Color.white, Color.white, null);
            button.AddLabelA(_fontFile, bd.label, Config.paperButtonsTextParams);
            // The button is sized to its label plus 40 units of padding and then scaled to 80
            // units wide. The label is counter-scaled to keep its size and shrunk if it would
            // leave less than 15 units on each side. Example: a 200-wide label makes the button
            // 240 wide at scale 1/3; the label scale of 3 would give 600, which is over 210, so
            // the label scale becomes 1.05.
            button.SetSizeOrScale(button.labelA.textRect.width + 40f, button.labelA.textRect.height + 40f);
            button.SignalRelease += HandleSmallButtonRelease;
            button.scale = 80f / button.width;
            button.labelA.scale = 1f / button.scale;

            if(button.labelA.textRect.width * button.labelA.scale > button.width - 30f)
            {
                button.labelA.scale = (button.width - 30f) / button.labelA.textRect.width;
            }

            _content.AddChild(button);
            _fButtons.Add(button);
        }
    }

    protected virtual void Hide()
    {
        PopupManager.Instance.HidePopup(this);
    }

    protected void HandleSmallButtonRelease(FSliceButton button)
    {
        if(_exiting)
        {
            return;
        }
        
        // The index in _fButtons matches _smallButtonsData because AddNodes fills the button list
        // in the same order.
        int idx = _fButtons.IndexOf(button);
        if(idx >= 0)
        {
            ButtonData bd = _smallButtonsData[idx];
            if(bd.action != null)
            {
                bd.action(this);
            }
        }
        // The popup is hidden even when the button has no action.
        Hide();
    }

    protected void ShowButtons(bool b, bool animated = true)
    {
        // Disabled buttons fade to 0.2 alpha; only buttons whose enabled state differs from b are
        // changed.
        float alpha = b ? 1f : 0.2f;
        foreach(FSliceButton button in _fButtons)
        {
            if(button.isEnabled != b)
            {
                if(animated)
                {
                    FxUtils.FadeTo(button, alpha, 0.15f);
                }
                else
                {
                    button.alpha = alpha;
                }
                button.isEnabled = b;
            }
        }
    }

    public override bool Layout()
    {
        base.Layout();
        float oldW = _width;
        float oldH = _height;
        Update();
        // Returns true when the computed size changed.
        return _width != oldW || _height != oldH;
    }

    protected virtual void ComputeSize()
    {
        // Aims for a 3:4 shape blended 20% toward the screen's aspect. On a 1024x768 screen,
        // ratio2 is 0.75 + 0.583 × 0.2 ≈ 0.867, so the height is 758 and the width about 657.
        float ratio = 3f / 4;
        float currentRatio = Futile.screen.width / Futile.screen.height;

        float ratio2 = ratio + (currentRatio - ratio) * 0.2f;

        if(ratio > currentRatio)
        {

            _width = Futile.screen.width - margin;
            _height = _width / ratio2;
        }
        else
        {

            _height = Futile.screen.height - margin;
            _width = _height * ratio2;
        }

    }

    protected void Update()
    {
        ComputeSize();

        _bg.width = _width;
        _bg.height = _height;

        // y starts at zero and decreases as each element is placed at its own centre.
        float y = 0f;

        //title
        if(_title != null && _title.Length > 0)
        {
            _fTitle.text = _title;
            y -= _fTitle.textRect.height * 0.5f;
            _fTitle.y = (float)Math.Round(y);
            y -= _fTitle.textRect.height * 0.5f;
            y -= titleMargin;
        }
        
        //text
        _fText.SetMaxWidth(_width - contentMargin * 2f);
        _fText.SetText(_text);
        y -= _fText.height * _fText.scaleY * 0.5f;
        _fText.y = (float)Math.Round(y);
        y -= _fText.height * _fText.scaleY * 0.5f;
        y -= textMargin;


        //Buttons
        if(_fButtons.Count > 0)
        {
            FSliceButton firstSbutton = _fButtons[0];

            y -= firstSbutton.height * firstSbutton.scaleY * 0.5f;

            // w is the total width of the button row. With two 80-wide buttons and a margin of 5,
            // w is 165 and the buttons sit at x -42.5 and 42.5.
            float w = _fButtons.Count * firstSbutton.width * firstSbutton.scaleX + buttonsMargin * (_fButtons.Count - 1);
            int idx = 0;
            float yB = (float)Math.Round(y);
            foreach(FSliceButton b in _fButtons)
            {
                b.y = yB;
                b.x = (float)Math.Round(-w * 0.5f + b.width * b.scaleX * 0.5f + (b.width * b.scaleX + buttonsMargin) * idx);
                idx++;
            }
            y -= firstSbutton.height * firstSbutton.scaleY * 0.5f;
        }

        // At this point -y is the full stack height; shifting the content up by half of it centres
        // the stack, so a 300-tall stack gets y 150.
        _content.y = (float)Math.Round(-y * 0.5f);
    }
}

public class ButtonData
{
    public string label;
    public Action<Popup> action;

    public ButtonData(string label_, Action<Popup> action_)
    {
        label = label_;
        action = action_;
    }
}
