// Part of the SfTreeView stand-in: maps Syncfusion's XAML namespace onto the stand-in's tree view.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.UI.Xaml.TreeView")]
