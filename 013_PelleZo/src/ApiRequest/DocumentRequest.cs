using System;
using System.Collections.Generic;

namespace PelleZo.ApiRequest
{
	/// <summary>
	/// Request for documents or generated PDFs of a clinic: by person, invoice(s), instalment
	/// plan, category and period; WithContent asks for the file bytes too.
	/// </summary>
	public class DocumentRequest
	{
		public string IdClinic { get; set; }
		public string IdPerson { get; set; }
		public string IdEmployee { get; set; }
		public string IdInvoice { get; set; }
		public List<string> Ids { get; set; }
		public string IdPartlyPayment { get; set; }
		public int IdCategory { get; set; }
		public int IdMainCategory { get; set; }
		public DateTime DateFrom { get; set; }
		public DateTime DateTo { get; set; }
		public string MedicamentName { get; set; }
		public bool WithContent { get; set; }
	}
}
