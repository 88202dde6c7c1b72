/*
 * Enumerates three menu levels: main, events and time.
 */
namespace QuaraFen
{
    public enum MenuLevel
    {
        Main,
        Events,
        Time
    }
}
