/*
 * Returns the latest weekday, from Monday = 1 to Sunday = 7, found among working times,
 * appointments and remarks, but never less than 5.
 */
using PelleZo.ApiResponse;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELRELIA.Library.Utils
{
    public static class WorkingTimeExtensions
    {
        public static int MaxDayOfWeekWithWorkingTime(List<PractitionerWorkingTime> workingTimes, List<Appointment> appointments, List<AgendaRemark> remarks)
        {
            int t1 = workingTimes.Any() ? workingTimes.Max(t => NormalizeDayOfWeek(t.Date.DayOfWeek)) : NormalizeDayOfWeek(DayOfWeek.Monday);
            int t2 = appointments.Any() ? appointments.Max(t => NormalizeDayOfWeek(t.Date.DayOfWeek)) : NormalizeDayOfWeek(DayOfWeek.Monday);
            int t3 = !remarks.Any() ? NormalizeDayOfWeek(DayOfWeek.Monday) : remarks.Max(t => NormalizeDayOfWeek(t.Date.DayOfWeek));

            // All lists empty gives max(5, 1) = 5; one Saturday appointment gives 6.
            return Math.Max(5, Math.Max(t1, Math.Max(t2, t3)));
        }

        private static int NormalizeDayOfWeek(DayOfWeek dayOfWeek)
        {
            // Shifts .NET's Sunday-first numbering: Sunday 0 becomes (0+6)%7+1 = 7, and Monday 1
            // becomes 7%7+1 = 1.
            return ((int)dayOfWeek + 6) % 7 + 1;
        }
    }
}
