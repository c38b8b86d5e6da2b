/*
 * A treatment with one list of treatment lines and a second list holding all lines.
 */
using PelleZo.ApiResponse;
using System.Collections.Generic;

namespace PelleZo.ApiRequest
{
	public class TreatmentLinesTreatmentModel
	{
		public List<TreatmentLine> TreatmentLines { get; set; }
		public Treatment Treatment { get; set; }
		public List<TreatmentLine> AllLines { get; set; }
	}
}
