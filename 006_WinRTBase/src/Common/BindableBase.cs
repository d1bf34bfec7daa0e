/*
 * Base for bindable view models: property setters call SetProperty, which writes the backing field
 * and raises PropertyChanged only when the value really changes, so bindings are not refreshed by
 * equal assignments.
 */
using System;
using Windows.UI.Xaml.Data;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace WinRTBase.Common
{
    [Windows.Foundation.Metadata.WebHostHiddenAttribute]
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] String propertyName = null)
        {
            // object.Equals compares by value and treats two nulls as equal, so assigning the same
            // value returns false and raises nothing.
            if (object.Equals(storage, value)) return false;

            storage = value;
            this.OnPropertyChanged(propertyName);
            return true;
        }

        protected void OnPropertyChanged([CallerMemberName] String propertyName = null)
        {
            // The handler is copied to a local first, so the null check and the call use the same
            // value even if subscribers change in between.
            var eventHandler = this.PropertyChanged;
            if (eventHandler != null)
            {
                eventHandler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
