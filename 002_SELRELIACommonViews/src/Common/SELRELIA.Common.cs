using System.Windows;
using System.Windows.Controls;

namespace SELRELIA.CommonViews.Common
{
	/// <summary>
	/// Implicit values 0 to 3, so Info is the default.
	/// </summary>
	public enum InfoType
	{
		Info, Warning, Success, Error
	}
}
