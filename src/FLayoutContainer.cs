/// <summary>
/// Sized container that places its children in Layout. A layout is asked for with SetNeedLayout
/// and runs on the next Futile update, not at once, so that everything set up in the same frame
/// (texts, sizes, references) is there when it runs; several requests in a frame give one layout.
/// Layout returns true when the container's own size changed, and then the container it sits in,
/// when it is an FLayoutContainer too, is laid out after it.
/// </summary>
public class FLayoutContainer : FSizedContainer
{
    private bool _layoutPending;
    private bool _layoutParentPending;
    private Futile _layoutFutile;

    /// <summary>
    /// Places the children. Returns true when the size of this container changed.
    /// </summary>
    public virtual bool Layout()
    {
        return false;
    }

    /// <summary>
    /// Lays out on the next update.
    /// </summary>
    public void SetNeedLayout()
    {
        SetNeedLayout(false);
    }

    /// <summary>
    /// Lays out on the next update. With layoutParent, the container this one is in (when it is an
    /// FLayoutContainer) is laid out after it even when the size did not change.
    /// </summary>
    public void SetNeedLayout(bool layoutParent)
    {
        if(layoutParent)
        {
            _layoutParentPending = true;
        }
        if(_layoutPending)
        {
            return;
        }
        Futile futile = Futile.instance;
        // Without Futile there is no update to wait for.
        if(futile == null)
        {
            return;
        }
        _layoutPending = true;
        _layoutFutile = futile;
        futile.SignalUpdate += HandleLayoutUpdate;
    }

    private void HandleLayoutUpdate()
    {
        RunPendingLayout();
    }

    private void CancelPendingLayout()
    {
        if(_layoutPending)
        {
            _layoutPending = false;
            if(_layoutFutile != null)
            {
                _layoutFutile.SignalUpdate -= HandleLayoutUpdate;
                _layoutFutile = null;
            }
        }
    }

    private void RunPendingLayout()
    {
        CancelPendingLayout();
        bool layoutParent = _layoutParentPending;
        _layoutParentPending = false;

        bool sizeChanged = Layout();

        if(sizeChanged || layoutParent)
        {
            FLayoutContainer parent = container as FLayoutContainer;
            if(parent != null)
            {
                parent.RunPendingLayout();
            }
        }
    }
}
