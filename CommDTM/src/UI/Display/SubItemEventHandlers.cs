namespace CommDTM.UI.Display
{
    /// <summary>
    /// Handler for the end of editing a sub item.
    /// </summary>
    public delegate void SubItemEndEditingEventHandler(object sender, SubItemEndEditingEventArgs e);

    /// <summary>
    /// Handler for sub item events.
    /// </summary>
    public delegate void SubItemEventHandler(object sender, SubItemEventArgs e);
}
