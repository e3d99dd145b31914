/*
 * Provides a DataGridView text column whose cells are DataGridViewCustomTextCell instances, plus
 * per-column settings for an optional drop-down, image and text button, a button caption, image
 * key, width and format string. Each property setter stores a changed value and, when the column
 * already belongs to a grid, invalidates the column so its cells repaint. Six events are each
 * backed by a private delegate field and raised through a protected raise_ method. A protected
 * internal virtual On... method fires each event, so code in the same assembly or a subclass can
 * trigger or intercept it. Clone carries the settings over to the copy made by the base class.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ValleLia.Forms.Controls;

public class DataGridViewCustomTextColumn : DataGridViewTextBoxColumn
{
    private bool showDropDownButton;

    private bool showImageButton;

    private bool showTextButton;

    private string buttonImageKey;

    private string buttonText;

    /// <summary>
    /// Starts at 0 and is kept non-negative by the ButtonWidth setter.
    /// </summary>
    private int buttonWidth;

    private string formatString;

    /// <summary>
    /// Public field with no change notification: assigning it does not invalidate the column,
    /// unlike the property setters.
    /// </summary>
    public Tools.ValueList ValueList;

    /// <summary>
    /// Backing delegate for DropDownButtonClicked; null until the first handler is added.
    /// </summary>
    private DataGridViewCellEventHandler? dropDownButtonClicked;

    private DataGridViewCellEventHandler? imageButtonClicked;

    private DataGridViewCellEventHandler? textButtonClicked;

    private EventHandler<DataGridViewCellContentPaintingEventArgs>? cellContentPainting;

    private EventHandler<DataGridViewCellIndividualAttributeEventArgs>? cellIndividualAttribute;

    private SelectingIndexEventHandler? valueListSelecting;

    public event DataGridViewCellEventHandler? DropDownButtonClicked
    {
        // Synchronized locks on this instance, so concurrent add and remove calls cannot lose a
        // handler while Delegate.Combine builds the new invocation list.
        [MethodImpl(MethodImplOptions.Synchronized)]
        add
        {
            dropDownButtonClicked = (DataGridViewCellEventHandler)Delegate.Combine(dropDownButtonClicked, value);
            // GC.KeepAlive only keeps this instance reachable up to this point; it changes no
            // state.
            GC.KeepAlive(this);
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        remove
        {
            // Delegate.Remove drops the last matching occurrence of the handler and yields null
            // once the list is empty; removing a handler that was never added leaves the list
            // unchanged.
            dropDownButtonClicked = (DataGridViewCellEventHandler)Delegate.Remove(dropDownButtonClicked, value);
            GC.KeepAlive(this);
        }
    }

    [SpecialName]
    protected void raise_DropDownButtonClicked(object? value0, DataGridViewCellEventArgs value1)
    {
        // The null-conditional call makes raising with no subscribers a no-op.
        dropDownButtonClicked?.Invoke(value0, value1);
    }

    /// <summary>
    /// Same locked add/remove pattern as DropDownButtonClicked, backed by imageButtonClicked.
    /// </summary>
    public event DataGridViewCellEventHandler? ImageButtonClicked
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add
        {
            imageButtonClicked = (DataGridViewCellEventHandler)Delegate.Combine(imageButtonClicked, value);
            GC.KeepAlive(this);
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        remove
        {
            imageButtonClicked = (DataGridViewCellEventHandler)Delegate.Remove(imageButtonClicked, value);
            GC.KeepAlive(this);
        }
    }

    [SpecialName]
    protected void raise_ImageButtonClicked(object? value0, DataGridViewCellEventArgs value1)
    {
        imageButtonClicked?.Invoke(value0, value1);
    }

    /// <summary>
    /// Same pattern again, backed by textButtonClicked.
    /// </summary>
    public event DataGridViewCellEventHandler? TextButtonClicked
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add
        {
            textButtonClicked = (DataGridViewCellEventHandler)Delegate.Combine(textButtonClicked, value);
            GC.KeepAlive(this);
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        remove
        {
            textButtonClicked = (DataGridViewCellEventHandler)Delegate.Remove(textButtonClicked, value);
            GC.KeepAlive(this);
        }
    }

    [SpecialName]
    protected void raise_TextButtonClicked(object? value0, DataGridViewCellEventArgs value1)
    {
        textButtonClicked?.Invoke(value0, value1);
    }

    /// <summary>
    /// Carries DataGridViewCellContentPaintingEventArgs instead of the plain cell event args used
    /// by the button events.
    /// </summary>
    public event EventHandler<DataGridViewCellContentPaintingEventArgs>? CellContentPainting
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add
        {
            cellContentPainting = (EventHandler<DataGridViewCellContentPaintingEventArgs>)Delegate.Combine(cellContentPainting, value);
            GC.KeepAlive(this);
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        remove
        {
            cellContentPainting = (EventHandler<DataGridViewCellContentPaintingEventArgs>)Delegate.Remove(cellContentPainting, value);
            GC.KeepAlive(this);
        }
    }

    [SpecialName]
    protected void raise_CellContentPainting(object? value0, DataGridViewCellContentPaintingEventArgs value1)
    {
        cellContentPainting?.Invoke(value0, value1);
    }

    public event EventHandler<DataGridViewCellIndividualAttributeEventArgs>? CellIndividualAttribute
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add
        {
            cellIndividualAttribute = (EventHandler<DataGridViewCellIndividualAttributeEventArgs>)Delegate.Combine(cellIndividualAttribute, value);
            GC.KeepAlive(this);
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        remove
        {
            cellIndividualAttribute = (EventHandler<DataGridViewCellIndividualAttributeEventArgs>)Delegate.Remove(cellIndividualAttribute, value);
            GC.KeepAlive(this);
        }
    }

    [SpecialName]
    protected void raise_CellIndividualAttribute(object? value0, DataGridViewCellIndividualAttributeEventArgs value1)
    {
        cellIndividualAttribute?.Invoke(value0, value1);
    }

    /// <summary>
    /// Uses SelectingIndexEventHandler, and its sender is whatever OnValueListSelecting is given
    /// rather than the column.
    /// </summary>
    public event SelectingIndexEventHandler? ValueListSelecting
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add
        {
            valueListSelecting = (SelectingIndexEventHandler)Delegate.Combine(valueListSelecting, value);
            GC.KeepAlive(this);
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        remove
        {
            valueListSelecting = (SelectingIndexEventHandler)Delegate.Remove(valueListSelecting, value);
            GC.KeepAlive(this);
        }
    }

    [SpecialName]
    protected void raise_ValueListSelecting(object? value0, SelectingIndexEventArgs value1)
    {
        valueListSelecting?.Invoke(value0, value1);
    }

    /// <summary>
    /// If assigning the template throws, initialized stays false and the finally block disposes the
    /// half-built column before the exception propagates.
    /// </summary>
    public DataGridViewCustomTextColumn()
    {
        bool initialized = false;
        try
        {
            CellTemplate = new DataGridViewCustomTextCell();
            initialized = true;
        }
        finally
        {
            if (!initialized)
            {
                Dispose(true);
            }
        }
    }

    public override DataGridViewCell CellTemplate
    {
        get
        {
            return base.CellTemplate;
        }

        set
        {
            // Requires the exact type, so a subclass of DataGridViewCustomTextCell is rejected
            // just like any other cell type; a null value fails at GetType instead of reaching the
            // check.
            if (value!.GetType() != typeof(DataGridViewCustomTextCell))
            {
                throw new InvalidCastException();
            }

            base.CellTemplate = value;
        }
    }

    public bool ShowDropDownButton
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            return showDropDownButton;
        }

        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
            // Only a real change is stored and invalidates, so setting the same value repeatedly
            // causes no repaint.
            if (value != showDropDownButton)
            {
                showDropDownButton = value;
                // A column not yet added to a grid has a null DataGridView; the value is then only
                // stored.
                if (DataGridView != null)
                {
                    DataGridView.InvalidateColumn(Index);
                }

                GC.KeepAlive(this);
            }
        }
    }

    public bool ShowImageButton
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            return showImageButton;
        }

        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
            if (value != showImageButton)
            {
                showImageButton = value;
                if (DataGridView != null)
                {
                    DataGridView.InvalidateColumn(Index);
                }

                GC.KeepAlive(this);
            }
        }
    }

    public bool ShowTextButton
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            return showTextButton;
        }

        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
            if (value != showTextButton)
            {
                showTextButton = value;
                if (DataGridView != null)
                {
                    DataGridView.InvalidateColumn(Index);
                }

                GC.KeepAlive(this);
            }
        }
    }

    public string ButtonImageKey
    {
        get
        {
            return buttonImageKey;
        }

        set
        {
            // String == compares contents, so assigning an equal string, or null when the field is
            // already null, returns early without a repaint.
            if (value == buttonImageKey)
            {
                GC.KeepAlive(this);
                return;
            }

            buttonImageKey = value;
            if (DataGridView != null)
            {
                DataGridView.InvalidateColumn(Index);
            }

            GC.KeepAlive(this);
        }
    }

    public string ButtonText
    {
        get
        {
            return buttonText;
        }

        set
        {
            if (value == buttonText)
            {
                GC.KeepAlive(this);
                return;
            }

            buttonText = value;
            if (DataGridView != null)
            {
                DataGridView.InvalidateColumn(Index);
            }

            GC.KeepAlive(this);
        }
    }

    public int ButtonWidth
    {
        get
        {
            return buttonWidth;
        }

        set
        {
            // A negative width throws before anything is stored, so the old width survives; 0 is
            // accepted.
            if (value < 0)
            {
                throw new ArgumentOutOfRangeException();
            }

            if (value != buttonWidth)
            {
                buttonWidth = value;
                if (DataGridView != null)
                {
                    DataGridView.InvalidateColumn(Index);
                }

                GC.KeepAlive(this);
            }
        }
    }

    public string FormatString
    {
        get
        {
            return formatString;
        }

        set
        {
            if (value == formatString)
            {
                GC.KeepAlive(this);
                return;
            }

            formatString = value;
            if (DataGridView != null)
            {
                DataGridView.InvalidateColumn(Index);
            }

            GC.KeepAlive(this);
        }
    }

    /// <summary>
    /// The pattern match returns null only if the base copy is not a DataGridViewCustomTextColumn.
    /// Otherwise the settings are written straight into the copy's fields, which skips the setters
    /// and their invalidation. Event subscriptions stay with this column.
    /// </summary>
    public override object Clone()
    {
        if (base.Clone() is not DataGridViewCustomTextColumn dtcol)
        {
            return null;
        }

        dtcol.buttonWidth = buttonWidth;
        dtcol.showDropDownButton = showDropDownButton;
        dtcol.showImageButton = showImageButton;
        dtcol.showTextButton = showTextButton;
        dtcol.buttonImageKey = buttonImageKey;
        dtcol.buttonText = buttonText;
        dtcol.formatString = formatString;
        return dtcol;
    }

    /// <summary>
    /// Raises DropDownButtonClicked with the column as sender; an override can run code before,
    /// after or instead of raising.
    /// </summary>
    protected internal virtual void OnDropDownButtonClicked(DataGridViewCellEventArgs e)
    {
        raise_DropDownButtonClicked(this, e);
    }

    protected internal virtual void OnImageButtonClicked(DataGridViewCellEventArgs e)
    {
        raise_ImageButtonClicked(this, e);
    }

    protected internal virtual void OnTextButtonClicked(DataGridViewCellEventArgs e)
    {
        raise_TextButtonClicked(this, e);
    }

    /// <summary>
    /// Hands the painting arguments to subscribers with the column as sender; any change a handler
    /// makes to e is visible to the caller after this returns.
    /// </summary>
    protected internal virtual void OnCellContentPainting(DataGridViewCellContentPaintingEventArgs e)
    {
        raise_CellContentPainting(this, e);
    }

    protected internal virtual void OnCellIndividualAttribute(DataGridViewCellIndividualAttributeEventArgs e)
    {
        raise_CellIndividualAttribute(this, e);
    }

    /// <summary>
    /// Unlike the other On methods, this forwards the caller's sender instead of this.
    /// </summary>
    protected internal virtual void OnValueListSelecting(object sender, SelectingIndexEventArgs e)
    {
        raise_ValueListSelecting(sender, e);
    }
}
