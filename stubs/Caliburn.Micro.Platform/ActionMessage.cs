// Stand-in for Caliburn.Micro's WPF half: runs a view model method when an element raises an event.
using System.Globalization;
using Expression = System.Linq.Expressions.Expression;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Caliburn.Micro
{
    internal class ActionMessage
    {
        private readonly DependencyObject _source;
        private readonly string _methodName;
        private readonly string[] _parameters;

        private ActionMessage(DependencyObject source, string methodName, string[] parameters)
        {
            _source = source;
            _methodName = methodName;
            _parameters = parameters;
        }

        /// <summary>
        /// Runs the method on the source's event. With parameters (a written list) the method with as
        /// many is called with them; without (null) they are found by convention.
        /// </summary>
        internal static void Wire(DependencyObject source, string eventName, string methodName, string[] parameters)
        {
            var eventInfo = source.GetType().GetEvent(eventName)
                ?? throw new InvalidOperationException($"{source.GetType().Name} has no event {eventName}.");
            var message = new ActionMessage(source, methodName, parameters);
            var handlerParameters = eventInfo.EventHandlerType.GetMethod("Invoke").GetParameters()
                .Select(parameter => Expression.Parameter(parameter.ParameterType)).ToArray();
            var call = Expression.Call(Expression.Constant(message), typeof(ActionMessage).GetMethod(nameof(Invoke), BindingFlags.NonPublic | BindingFlags.Instance),
                Expression.Convert(handlerParameters[1], typeof(object)));
            eventInfo.AddEventHandler(source, Expression.Lambda(eventInfo.EventHandlerType, call, handlerParameters).Compile());
        }

        /// <summary>
        /// The target is the first DataContext up from the source that has the method; the view is
        /// the topmost element up from there whose DataContext is still the target.
        /// </summary>
        private async void Invoke(object eventArgs)
        {
            object target = null;
            MethodInfo method = null;
            DependencyObject view = null;
            for (var node = _source; node != null; node = Parent(node))
            {
                var context = DataContextOf(node);
                if (target == null && context != null)
                {
                    method = context.GetType().GetMethods().FirstOrDefault(candidate => candidate.Name == _methodName
                        && (_parameters == null || candidate.GetParameters().Length == _parameters.Length));
                    if (method != null)
                        target = context;
                }
                if (target != null)
                {
                    if (context != target)
                        break;
                    view = node;
                }
            }
            if (target == null)
                throw new InvalidOperationException($"No target found for method {_methodName}.");
            // No Can<Method> guard is checked here, unlike Caliburn.Micro, which looks one up and
            // disables the element while it is false.
            var values = method.GetParameters().Select((parameter, index) => Coerce(
                _parameters == null ? ByConvention(parameter, eventArgs, view) : Special(_parameters[index], eventArgs, view),
                parameter.ParameterType)).ToArray();
            // Only a returned Task is awaited; Caliburn.Micro would also run a returned IResult or
            // IEnumerable<IResult> as a coroutine, while this stub drops such a result.
            if (method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, values, null) is Task task)
                await task;
        }

        private static DependencyObject Parent(DependencyObject node) =>
            LogicalTreeHelper.GetParent(node) ?? (node is Visual or Visual3D ? VisualTreeHelper.GetParent(node) : null);

        private static object DataContextOf(DependencyObject node) => node switch
        {
            FrameworkElement element => element.DataContext,
            FrameworkContentElement element => element.DataContext,
            _ => null,
        };

        /// <summary>
        /// Only four special values are known here, so "$executionContext", which Caliburn.Micro
        /// also recognises, is passed on as its own text. A bare word that is not quoted is also
        /// passed on as its own text, whereas Caliburn.Micro reads it as the name of an element in
        /// the view and passes that element's value.
        /// </summary>
        private object Special(string parameter, object eventArgs, DependencyObject view)
        {
            switch (parameter.ToLowerInvariant())
            {
                case "$source": return _source;
                case "$eventargs": return eventArgs;
                case "$view": return view;
                case "$datacontext": return DataContextOf(_source);
            }
            return parameter.Length >= 2 && (parameter[0] == '\'' && parameter[^1] == '\'' || parameter[0] == '"' && parameter[^1] == '"')
                ? parameter[1..^1]
                : parameter;
        }

        /// <summary>
        /// A parameter typed for the event's arguments gets them; one named as an element of the view
        /// gets that element's convention value; one the source fits gets the source.
        /// </summary>
        private object ByConvention(ParameterInfo parameter, object eventArgs, DependencyObject view)
        {
            if (parameter.ParameterType != typeof(object) && parameter.ParameterType.IsInstanceOfType(eventArgs))
                return eventArgs;
            var name = parameter.Name;
            var element = (view as FrameworkElement)?.FindName(name) ?? (view as FrameworkElement)?.FindName(char.ToUpperInvariant(name[0]) + name[1..]);
            if (element != null && ConventionManager.GetElementConvention(element.GetType()) is { } convention)
                return element.GetType().GetProperty(convention.ParameterProperty)?.GetValue(element);
            return parameter.ParameterType.IsInstanceOfType(_source) ? _source : null;
        }

        private static object Coerce(object value, Type type)
        {
            if (value == null)
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value))
                return value;
            var underlying = Nullable.GetUnderlyingType(type) ?? type;
            return underlying.IsEnum
                ? Enum.Parse(underlying, value.ToString())
                : Convert.ChangeType(value, underlying, CultureInfo.InvariantCulture);
        }
    }
}
