/*
 * A value paired with its display name, both set through the constructor.
 */
namespace PelleZo.ApiRequest
{
	public class NumberItem
	{
		public NumberItem(string value, string displayName)
		{
			Value = value; DisplayName = displayName;	
		}

		public string Value { get; set; }

		public string DisplayName { get; set; }
	}
}
