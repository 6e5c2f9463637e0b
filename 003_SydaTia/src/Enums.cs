namespace SydaTia
{
    /// <summary>
    /// Panel of MainWindow's invitation box; the *Only variants hide the tab strip.
    /// </summary>
    public enum InvitationType
    {
        Text,
        Mail,
        Copy,
        TextOnly,
        CopyOnly
    }

    /// <summary>
    /// What MainWindow's delete confirmation deletes.
    /// </summary>
    public enum DeleteOperationType
    {
        Appointment,
        VideoFile
    }

    /// <summary>
    /// Level of a side-menu item.
    /// </summary>
    public enum MenuItemType
    {
        FirstLevel,
        SecondLevel
    }
}
