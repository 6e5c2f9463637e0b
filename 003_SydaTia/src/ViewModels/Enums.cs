namespace SydaTia.ViewModels
{
    public enum AccountType
    {
        /// <summary>
        /// Not logged in (joining by meeting number).
        /// </summary>
        NonMeetingLogin = 0,
        /// <summary>
        /// Shared meeting-room account.
        /// </summary>
        Sharing,
        /// <summary>
        /// Personal account with its own room.
        /// </summary>
        Exclusive
    }

    /// <summary>
    /// State of a time slot / appointment in the time picker.
    /// </summary>
    public enum AppointmentTypeEnum
    {
        Available = 0,
        Booked,
        Selection
    }
}
