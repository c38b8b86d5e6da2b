// Stand-in for Caliburn.Micro's WPF half: the x:Name conventions that bind a view's elements to its view model.
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Caliburn.Micro
{
    /// <summary>
    /// What an element type binds by convention: its main property, the property read when it is
    /// an action's parameter, and the event that runs an action.
    /// </summary>
    internal record ElementConvention(DependencyProperty Property, string ParameterProperty, string EventName);

    public static class ConventionManager
    {
        private static readonly Dictionary<Type, ElementConvention> Conventions = new()
        {
            [typeof(TextBox)] = new(TextBox.TextProperty, "Text", "TextChanged"),
            [typeof(TextBlock)] = new(TextBlock.TextProperty, "Text", "Loaded"),
            [typeof(ToggleButton)] = new(ToggleButton.IsCheckedProperty, "IsChecked", "Click"),
            [typeof(ButtonBase)] = new(ContentControl.ContentProperty, "DataContext", "Click"),
            [typeof(DatePicker)] = new(DatePicker.SelectedDateProperty, "SelectedDate", "SelectedDateChanged"),
            [typeof(Selector)] = new(ItemsControl.ItemsSourceProperty, "SelectedItem", "SelectionChanged"),
            [typeof(ItemsControl)] = new(ItemsControl.ItemsSourceProperty, "DataContext", "Loaded"),
            [typeof(Image)] = new(Image.SourceProperty, "Source", "Loaded"),
            [typeof(ContentControl)] = new(ContentControl.ContentProperty, "DataContext", "Loaded"),
        };

        public static void AddElementConvention<T>(DependencyProperty bindableProperty, string parameterProperty, string eventName)
        {
            Conventions[typeof(T)] = new ElementConvention(bindableProperty, parameterProperty, eventName);
        }

        /// <summary>The convention of the type or of its nearest base type that has one.</summary>
        internal static ElementConvention GetElementConvention(Type elementType)
        {
            for (var type = elementType; type != null; type = type.BaseType)
            {
                if (Conventions.TryGetValue(type, out var convention))
                    return convention;
            }
            return null;
        }

        /// <summary>
        /// An element named as a property of the view model binds its main property to it (a
        /// selector also its SelectedItem to Selected&lt;Name&gt; or its singular); one named as a
        /// method runs it on its event, enabled by a Can&lt;Name&gt; property where there is one.
        /// What the view already binds is left alone.
        /// </summary>
        internal static void Apply(FrameworkElement element, Type viewModelType)
        {
            var convention = GetElementConvention(element.GetType());
            if (convention == null || element is UserControl)
                return;
            var property = FindProperty(viewModelType, element.Name);
            if (property != null)
            {
                // Content is bound through ViewModelBinder.Model so that a view model is shown as its view.
                var target = convention.Property == ContentControl.ContentProperty ? ViewModelBinder.ModelProperty : convention.Property;
                SetBinding(element, convention.Property, target, property);
                if (element is Selector)
                {
                    var name = element.Name;
                    var selected = FindProperty(viewModelType, "Selected" + name)
                        ?? (name.EndsWith("ies") ? FindProperty(viewModelType, "Selected" + name[..^3] + "y") : null)
                        ?? (name.EndsWith("es") ? FindProperty(viewModelType, "Selected" + name[..^2]) : null)
                        ?? (name.EndsWith("s") ? FindProperty(viewModelType, "Selected" + name[..^1]) : null);
                    if (selected != null)
                        SetBinding(element, Selector.SelectedItemProperty, Selector.SelectedItemProperty, selected);
                }
                return;
            }
            // An element whose actions Message.Attach names already runs them; the name adds none.
            if (!string.IsNullOrEmpty(Message.GetAttach(element)) || !viewModelType.GetMethods().Any(method => method.Name == element.Name))
                return;
            ActionMessage.Wire(element, convention.EventName, element.Name, null);
            var guard = FindProperty(viewModelType, "Can" + element.Name);
            if (guard != null && BindingOperations.GetBindingBase(element, UIElement.IsEnabledProperty) == null)
                element.SetBinding(UIElement.IsEnabledProperty, new Binding(guard.Name) { Mode = BindingMode.OneWay });
        }

        private static PropertyInfo FindProperty(Type type, string name) =>
            type.GetProperties().FirstOrDefault(property => property.Name == name);

        /// <summary>Binds target to the view model's property unless the view binds shownProperty itself.</summary>
        private static void SetBinding(FrameworkElement element, DependencyProperty shownProperty, DependencyProperty target, PropertyInfo property)
        {
            if (BindingOperations.GetBindingBase(element, shownProperty) != null)
                return;
            var binding = new Binding(property.Name)
            {
                Mode = property.GetSetMethod() != null ? BindingMode.Default : BindingMode.OneWay,
            };
            if (target == TextBox.TextProperty)
                binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            element.SetBinding(target, binding);
        }
    }
}
