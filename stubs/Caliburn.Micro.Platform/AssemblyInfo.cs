// Stand-in for Caliburn.Micro's WPF half: maps both of its XAML namespaces to Caliburn.Micro.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://www.caliburnproject.org", "Caliburn.Micro")]
[assembly: XmlnsDefinition("http://caliburnmicro.com", "Caliburn.Micro")]
