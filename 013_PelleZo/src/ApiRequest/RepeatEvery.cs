/*
 * Repeat intervals with explicit integer values, from Never = 0 up to Month = 4.
 */
namespace PelleZo.ApiRequest
{
    public enum RepeatEvery
    {
        Never = 0,
        Day = 1,
        Weekday = 2,
        Week = 3,
        Month = 4
    }
}
