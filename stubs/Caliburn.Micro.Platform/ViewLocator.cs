// Stand-in for Caliburn.Micro's WPF half: finds the view of a view model by name.
using System.Windows;
using System.Windows.Controls;

namespace Caliburn.Micro
{
    public static class ViewLocator
    {
        /// <summary>
        /// Maps "Ns.ViewModels.XViewModel" to "Ns.Views.XView" (or "Ns.ViewModels.XView") among the
        /// exported types of <see cref="AssemblySource.Instance"/> and creates it; when there is none,
        /// returns a TextBlock saying so.
        /// </summary>
        public static Func<Type, DependencyObject, object, UIElement> LocateForModelType = (modelType, displayLocation, context) =>
        {
            var name = modelType.FullName;
            if (name.EndsWith("ViewModel"))
                name = name[..^"Model".Length];
            var swapped = name.Replace(".ViewModels.", ".Views.");
            var viewType = AssemblySource.Instance.SelectMany(assembly => assembly.GetExportedTypes())
                .FirstOrDefault(type => (type.FullName == swapped || type.FullName == name) && typeof(UIElement).IsAssignableFrom(type));
            return viewType != null
                ? (UIElement)Activator.CreateInstance(viewType)
                : new TextBlock { Text = $"Cannot find view for {modelType}." };
        };
    }
}
