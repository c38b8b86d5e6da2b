// Part of the MaterialDesignThemes stand-in: maps the toolkit's XAML namespace onto the stand-in's controls.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://materialdesigninxaml.net/winfx/xaml/themes", "MaterialDesignThemes.Wpf")]
