/*
 * Describes a working-time deletion with a date range, a working-time header, an employee–clinic
 * contract and a Delete value that chooses which of four scopes applies.
 */
using PelleZo.ApiResponse;
using System;

namespace PelleZo.ApiRequest
{
	public class DeleteWorkingTimeRequest
	{
		public DateTime From { get; set; }

		public DateTime To { get; set; }

		public WorkingTimeHeader Header { get; set; }

		public Employee_Clinic Contract { get; set; }

		public Delete DeleteOption { get; set; }


	}

	public enum Delete
	{
		RepeatingWorkingTime,
		RepeatingWorkingTimeForPeriod,
		AllForContract,
		ForContractForPeriod
	}
}
