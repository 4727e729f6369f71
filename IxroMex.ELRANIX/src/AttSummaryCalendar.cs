namespace IxroMex.ELRANIX
{
    // Only here because AllAnnouncements.cs names it in a using static; nothing in it is used.
    public class AttSummaryCalendar
    {
    }
}
