using System;
using System.Collections.Generic;
using UnityEngine;

// A popup that displays on the door
// Handles its own size for the door to compute.
public class DoorPopup : Popup
{
    // Must be set at creation time
    public FDoor door;

    public DoorPopup(string title, string text, List<FSizedContainer> listContainers, string label0, string label1, Action<Popup> action0, Action<Popup> action1, Action<Popup> actionClose) : base(title, text, listContainers, label0, label1, action0, action1, actionClose)
    {
    }

    protected override void AddBg()
    {
        base.AddBg();
        // The popup's own background is hidden, so the door shows behind its content.
        _bg.isVisible = false;
    }

    protected override void Hide()
    {
        if (door != null)
        {
            // Hiding opens the door, and Open in turn fades this popup out.
            door.Open();
        }
    }

    protected override void ComputeSize()
    {
        if (door != null)
        {
            // Expectations : the door zone is pretty much a pure rectangle at the middle of the screen, then
            Rect rect = door.DoorWriteZone();
            // Size follows the write zone, so door must be set before the size is computed.
            _width = rect.width;
            _height = rect.height;
        }
    }
}
