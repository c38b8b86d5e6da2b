/*
 * Requests generated working time for an employee from a given first day of week into an apply
 * period, with DaysToCopy choosing Day or Week.
 */
using System;

namespace PelleZo.ApiRequest
{
	public class GeneratePractWorkingTimeRequest
	{
		public string IdEmployee { get; set; }

		public DateTime FirstDayOfWeek { get; set; }

		public DateTime ApplyToPeriodFrom { get; set; }

		public DateTime ApplyToPeriodTo { get; set; }
   
		public DaysToCopy DaysToCopy { get; set; }
	}

	public enum DaysToCopy
	{
		Day,
		Week
	}

}
