using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

#nullable enable

namespace ThunderboltControlApp.Helpers
{
    /// <summary>
    /// Base class for view models; it raises PropertyChanged only when a value really differs.
    /// </summary>
    public class Observable : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Sets the backing field with the given value and raises PropertyChanged if the field has changed.
        /// </summary>
        /// <typeparam name="T">Type of the property to be set.</typeparam>
        /// <param name="field">Backing field to be set.</param>
        /// <param name="value">New value of the backing field.</param>
        /// <param name="property">Name of the property to be notifyed that has changed.</param>
        protected bool Set<T>(ref T field, T value, [CallerMemberName] string property = null!)
        {
            // Check if new value is different from the previous one
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                // Update field
                field = value;

                // Raise property changed
                RaisePropertyChanged(property);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets the backing field with the given value using a custom setter and raises PropertyChanged if the field has changed.
        /// </summary>
        /// <typeparam name="T">Type of the property to be set.</typeparam>
        /// <param name="currentValue">Value of the backing field.</param>
        /// <param name="newValue">New value to set.</param>
        /// <param name="DoSet">Custom setter method.</param>
        /// <param name="property">Name of the property to be notifyed that has changed.</param>
        protected bool Set<T>(T currentValue, T newValue, Action DoSet, [CallerMemberName] string property = null!)
        {
            // Check if new value is different from the previous one
            if (!EqualityComparer<T>.Default.Equals(currentValue, newValue))
            {
                // Set value
                DoSet();

                // Raise Property Changed event
                RaisePropertyChanged(property);

                return true;
            }

            return false; // Nothing was changed
        }

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        /// <param name="property">Name of the property that has been changed.</param>
        protected void RaisePropertyChanged(string property)
        {
            // Raise event
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }
    }

    /// <summary>
    /// A base class for an observable object the wraps a proxy type, with implicit conversion.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public sealed class Observable<T> : Observable
        where T : class, new()
    {
        /// <summary>
        /// Wraps an instance of T; the implicit conversion hands back the wrapped object itself,
        /// not a copy.
        /// </summary>
        protected T This;

        /// <summary>
        /// Converting a null Observable&lt;T&gt; throws NullReferenceException.
        /// </summary>
        public static implicit operator T(Observable<T> thing) => thing.This;

        /// <summary>
        ///     Create making changes to <paramref name="thing"/>
        /// </summary>
        /// <param name="thing"></param>
        public Observable(T? thing = null) => This = thing ?? new T();
    }
}
