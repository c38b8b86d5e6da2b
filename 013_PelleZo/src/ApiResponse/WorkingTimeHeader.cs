/*
 * Working-time header for an employee at a clinic: title, remark, date range, an optional
 * repeating-time id, entry date and step.
 */
using System;

namespace PelleZo.ApiResponse
{
	public class WorkingTimeHeader
	{
		public string IdWorkingTimeHeader { get; set; }
		public string Title { get; set; }
		public string Remark { get; set; }
		public DateTime DateFrom { get; set; }
		public DateTime DateTo { get; set; }
		public int? IdRepeatingTime { get; set; }
		public DateTime EntryDate { get; set; }
		public int Step { get; set; }
		public string IdEmployee { get; set; }
		public string IdClinic { get; set; }
	}
}
