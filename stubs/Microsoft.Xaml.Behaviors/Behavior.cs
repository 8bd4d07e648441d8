// Stand-in for Microsoft.Xaml.Behaviors.Wpf: Behavior<T>: a behavior attaches to an element
// (Attach/Detach), gets OnAttached/OnDetaching and reads AssociatedObject.
using System;
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/xaml/behaviors", "Microsoft.Xaml.Behaviors")]

namespace Microsoft.Xaml.Behaviors
{
    public abstract class Behavior : DependencyObject
    {
        private readonly Type associatedType;

        internal Behavior(Type associatedType) { this.associatedType = associatedType; }

        protected DependencyObject AssociatedObjectBase { get; private set; }

        /// <summary>
        /// The real Behavior throws if it is attached elsewhere and skips a repeat attach; here
        /// each call rebinds and runs OnAttached.
        /// </summary>
        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject != null && !associatedType.IsInstanceOfType(dependencyObject))
                throw new InvalidOperationException("Behavior cannot attach to " + dependencyObject.GetType());
            AssociatedObjectBase = dependencyObject;
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            AssociatedObjectBase = null;
        }

        protected virtual void OnAttached() { }
        protected virtual void OnDetaching() { }
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected Behavior() : base(typeof(T)) { }

        protected T AssociatedObject => (T)AssociatedObjectBase;
    }
}
