/*
 * Keeps a stack of shown Popups with one Veil each, in two lists that stay index-aligned. Show
 * adds a veil and then a popup to the popups container, slides the popup up from below the screen
 * and fades the veil in. Hiding removes both entries at the same index and tweens them out,
 * removing each from its container when its tween completes. A veil tap comes in through
 * OutsideTap, which dismisses that popup only if its outsideTapCancel is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PopupManager
{
    private static readonly PopupManager instance;
    protected List<Popup> _popups = new List<Popup>();
    protected List<Veil> _veils = new List<Veil>();

    static PopupManager()
    {
        instance = new PopupManager();
    }

    private PopupManager()
    {
    }

    public static PopupManager Instance
    {
        get
        {
            return instance;
        }
    }

    public void ShowInfo(string title, string text)
    {
        // An info popup has a single OK button and no actions.
        Show(new Popup(title, text, "OK", null, null, null, null));
    }

    public void Show(Popup popup, bool withVeil = true)
    {
        // A veil is created even when withVeil is false, which keeps the two lists aligned by
        // index.
        Veil veil = new Veil();
        Main.instance.popupsContainer.AddChild(veil);
        _veils.Add(veil);
        veil.isVisible = withVeil;
        
        Main.instance.popupsContainer.AddChild(popup);
        _popups.Add(popup);

        veil.alpha = 0;
        popup.y = Futile.screen.height * 1.5f;

        GoTweenConfig cfgPopup = new GoTweenConfig()
            .floatProp("y", 0f);
        cfgPopup.setEaseType(GoEaseType.ExpoOut);
        Go.to(popup, 0.5f, cfgPopup);

        GoTweenConfig cfgVeil = new GoTweenConfig()
            .floatProp("alpha", 1f);
        cfgVeil.setEaseType(GoEaseType.Linear);
        Go.to(veil, 0.5f, cfgVeil);
    }
    
    public void HideTopPopup()
    {
        // Hides the most recent popup without running its close action.
        HidePopup(_popups.Count - 1, false);
    }

    public Popup TopPopup()
    {
        if(_popups.Count > 0)
        {
            return _popups[_popups.Count - 1];
        }
        return null;
    }

    public void OutsideTap(Veil veil)
    {
        // The veil's index also identifies its popup.
        int idx = _veils.IndexOf(veil);
        if(idx >= 0 && _popups[idx].outsideTapCancel)
        {
            HidePopup(idx, true);
        }
    }

    public void HidePopup(Popup popup)
    {
        int idx = _popups.IndexOf(popup);
        if(idx >= 0)
        {
            HidePopup(idx, false);
        }
    }

    protected void HidePopup(int idx, bool action)
    {
        Popup popup = _popups[idx];
        Veil veil = _veils[idx];
        
        // Only outside-tap dismissal passes true here, so the close action runs only in that case.
        if(action && popup.actionClose != null)
        {
            popup.actionClose(popup);
        }
        // Bye makes the popup ignore button releases during its exit tween.
        popup.Bye();
        
        _popups.RemoveAt(idx);
        _veils.RemoveAt(idx);
        
        // Unfinished show tweens are killed so they do not compete with the hide tweens.
        Go.killAllTweensWithTarget(veil);
        Go.killAllTweensWithTarget(popup);
        
        GoTweenConfig cfgPopup = new GoTweenConfig()
            .floatProp("y", Futile.screen.height * 1.5f)
            .onComplete(FxHelper.Instance.RemoveFromContainer);
        cfgPopup.setEaseType(GoEaseType.ExpoOut);
        Go.to(popup, 0.5f, cfgPopup);
        
        GoTweenConfig cfgVeil = new GoTweenConfig()
            .floatProp("alpha", 0f)
            .onComplete(FxHelper.Instance.RemoveFromContainer);
        cfgVeil.setEaseType(GoEaseType.Linear);
        Go.to(veil, 0.5f, cfgVeil);
    }

    public bool IsAPopupDisplayed()
    {
        return _popups.Count > 0;
    }
}
