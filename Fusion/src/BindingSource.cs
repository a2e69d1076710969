/*
 * Base for bindable objects that raises INotifyPropertyChanged events, where SetValue updates a
 * backing field and notifies only on a real change.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Fusion {
public abstract class BindingSource : INotifyPropertyChanged {

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// CallerMemberName supplies the calling property's name when the argument is omitted.
    /// </summary>
    public virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null) {
        PropertyChanged.Raise(this, propertyName);
    }

    public void RaisePropertyChanged(string propertyName1, string propertyName2, params string[] propertyNames) {
        // Only an explicit null array throws; with just two names the params array is empty.
        if (propertyNames == null) {
            throw new ArgumentNullException("propertyNames");
        }
        RaisePropertyChanged(propertyName1);
        RaisePropertyChanged(propertyName2);
        foreach (var propertyName in propertyNames) {
            RaisePropertyChanged(propertyName);
        }
    }

    protected bool SetValue<T>(ref T field, T value, [CallerMemberName] string propertyName = null) {
        // object.Equals treats two nulls as equal; the field is assigned before the event so
        // handlers read the new value.
        if (!object.Equals(field, value)) {
            field = value;
            RaisePropertyChanged(propertyName);
            return true;
        }
        return false;
    }
}

}
