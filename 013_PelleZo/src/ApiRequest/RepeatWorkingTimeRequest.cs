/*
 * Pairs one practitioner working time with a working-time header.
 */
using PelleZo.ApiResponse;

namespace PelleZo.ApiRequest
{
	public class RepeatWorkingTimeRequest
	{
		public PractitionerWorkingTime WorkingTime { get; set; }

		public WorkingTimeHeader Header { get; set; }
	}

}
