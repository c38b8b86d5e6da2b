// Stand-in for System.Windows.Interactivity.Behavior<T>: a piece of behaviour attached to one element, told when it is attached and detached.
namespace System.Windows.Interactivity
{
    using System;
    using System.Windows;

    /// <summary>
    /// Behaviour added to an element of type T: <see cref="OnAttached"/> runs once it is attached,
    /// to hook the element's events, and <see cref="OnDetaching"/> before it lets go.
    /// </summary>
    public abstract class Behavior<T> : DependencyObject where T : DependencyObject
    {
        /// <summary>
        /// The element the behaviour is attached to, or null.
        /// </summary>
        protected T AssociatedObject { get; private set; }

        /// <summary>
        /// Attaches the behaviour to the element; a behaviour serves one element at a time.
        /// </summary>
        public void Attach(DependencyObject dependencyObject)
        {
            if (ReferenceEquals(dependencyObject, AssociatedObject))
            {
                return;
            }

            if (AssociatedObject != null)
            {
                throw new InvalidOperationException("The behaviour is already attached to another element.");
            }

            AssociatedObject = dependencyObject as T
                ?? throw new InvalidOperationException($"The behaviour can only be attached to a {typeof(T).Name}.");
            OnAttached();
        }

        /// <summary>
        /// Detaches the behaviour from its element.
        /// </summary>
        public void Detach()
        {
            if (AssociatedObject == null)
            {
                return;
            }

            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }
}
