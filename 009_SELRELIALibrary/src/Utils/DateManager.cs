using SELRELIA.Library.Classes;
using System;
using System.Globalization;

namespace SELRELIA.Library.Utils
{
    public static class DateManager
    {
        public static DateTime GetLastWeekday(this DateTime start, DayOfWeek day)
        {
            // A start already on the requested day returns that same day; otherwise the
            // previous occurrence of the requested day.
            if (start.DayOfWeek == day) return start.AddDays(0);
            else
            {
                // For example, start on Wednesday (3) with day Monday (1) gives (1-3+7)%7 = 5, and
                // 5-7 = -2, which is the previous Monday.
                int daysToSubtract = ((int)day - (int)start.DayOfWeek + 7) % 7;
                return start.AddDays(daysToSubtract - 7);
            }
        }

        public static DateTime GetNextWeekday(this DateTime start, DayOfWeek day)
        {
            // A start already on the requested day returns that same day; otherwise the
            // days to add lead to the next occurrence of the requested day.
            if (start.DayOfWeek == day) return start.AddDays(0);
            else
            {
                int daysToAdd = ((int)day - (int)start.DayOfWeek + 7) % 7;
                return start.AddDays(daysToAdd);
            }
        }

        public static Week GetWeek(DateTime selectedDate)
        {
            // Weeks run Monday to Sunday, so a Sunday maps back to the Monday six days earlier.
            var monday = GetLastWeekday(selectedDate, DayOfWeek.Monday);
            return new Week
            {
                Monday = monday,
                Tuesday = monday.AddDays(1),
                Wednesday = monday.AddDays(2),
                Thursday = monday.AddDays(3),
                Friday = monday.AddDays(4),
                Saturday = monday.AddDays(5),
                Sunday = monday.AddDays(6)
            };
        }

        /// <summary>
        /// When the first day of the month is after the requested weekday, subtracting lands in the
        /// previous month; the increment then makes occurrence 1 the first match inside the month.
        /// Values beyond the month's occurrences spill into the next month.
        /// </summary>
        public static DateTime GetNthDayOfWeekInMonth(this DateTime CurDate, int OccurrenceInMonth, DayOfWeek Day)
        {
            //Start w/ first day of the month       
            DateTime DT = new DateTime(CurDate.Year, CurDate.Month, 1);

            // Get the first specified day - any occurrence - of the month       
            DateTime NthDay = DT.DayOfWeek == Day
                ? DT //If the first day of the month is the specified day                 
                : DT.AddDays((Day - DT.DayOfWeek)); //Not first day? get the next day that is it       

            //Special case 'last week' of the month
            if (NthDay < DT) { OccurrenceInMonth++; }

            // Add 7 days for each occurrence past the first - e.g. 2nd Monday       
            NthDay = NthDay.AddDays(7 * (OccurrenceInMonth - 1));

            return NthDay;
        }

        public static DateTime GetEndDateOfMonth(DateTime date)
        {
            int daysInMonth = DateTime.DaysInMonth(date.Year, date.Month);
            return new DateTime(date.Year, date.Month, daysInMonth);
        }

        public static DateTime? ParseDate(string birthdayString)
        {
            DateTime? date = null;

            if (!string.IsNullOrWhiteSpace(birthdayString))
            {
                try
                {
                    // Only the length chooses the pattern, and it needs two-digit day and month,
                    // so "1.2.2020" is rejected.
                    if (birthdayString.Length == 8)
                    {
                        // Format mit 2-stelligem Jahr
                        date = DateTime.ParseExact(birthdayString, "dd.MM.yy", CultureInfo.InvariantCulture);
                    }
                    else if (birthdayString.Length == 10)
                    {
                        // Format mit 4-stelligem Jahr
                        date = DateTime.ParseExact(birthdayString, "dd.MM.yyyy", CultureInfo.InvariantCulture);
                    }
                    else if (birthdayString.Length == 9)
                    {
                        // Explizit nicht unterstütztes Format.
                        throw new FormatException("The date format 'dd.MM.yyy' is not allowed.");
                    }
                    else
                    {
                        // Nicht unterstütztes Format.
                        throw new FormatException("Invalid date format.");
                    }
                }
                catch (FormatException fe)
                {
                    // Both handlers only log to the console and rethrow, so callers still get the
                    // exception.
                    Console.WriteLine("Error while parsing the date: " + fe.Message);
                    throw;
                }
                catch (Exception ex)
                {
                    Console.WriteLine("An error occurred: " + ex.Message);
                    throw;
                }
            }
            // Null, empty or whitespace-only input gives null instead of an exception.
            return date;
        }
    }
}
