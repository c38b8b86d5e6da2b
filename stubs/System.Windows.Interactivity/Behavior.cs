// Stand-in for System.Windows.Interactivity.Behavior<T>: the base of a behaviour for one element; no view of the program attaches one.
namespace System.Windows.Interactivity
{
    using System.Windows;

    /// <summary>
    /// Behaviour for an element of type T: <see cref="OnAttached"/> hooks the element's events and
    /// <see cref="OnDetaching"/> unhooks them.
    /// </summary>
    public abstract class Behavior<T> : DependencyObject where T : DependencyObject
    {
        /// <summary>
        /// The element the behaviour is attached to, or null.
        /// </summary>
        protected T AssociatedObject { get; }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }
}
