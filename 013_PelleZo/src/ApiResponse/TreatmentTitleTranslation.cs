namespace PelleZo.ApiResponse
{
	/// <summary>
	/// Represents the translation of a treatment title into a specific language.
	/// </summary>
	public class TreatmentTitleTranslation
	{
		/// <summary>
		/// Gets or sets the ID of the treatment title.
		/// </summary>
		public string IdTreatmentTitle { get; set; }

		/// <summary>
		/// Gets or sets the ID of the language.
		/// </summary>
		public int IdLanguage { get; set; }

		/// <summary>
		/// Gets or sets the translated name of the treatment title.
		/// </summary>
		public string Name { get; set; }


	}

}
