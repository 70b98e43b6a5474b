/*
 * Days of the week, numbered from Monday as 1 to Sunday as 7.
 */
namespace Torlevel.Gozcu.Common
{
    public enum DayValue
    {
        MONDAY=1,
            TUESDAY,
            WEDNESDAY,
            THURSDAY,
            FRIDAY,
            SATURDAY,
            SUNDAY
    }

}
