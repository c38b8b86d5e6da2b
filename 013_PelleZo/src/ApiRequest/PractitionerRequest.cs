/*
 * Selects practitioners of a clinic who are active on a given date.
 */
using System;

namespace PelleZo.ApiRequest
{
	public class PractitionerRequest
	{
		public string IdClinic {  get; set; }
		public DateTime ActiveOnDate { get; set; }
	}
}
