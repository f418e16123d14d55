/*
 * Base class for view models: raises PropertyChanged either from a name or from a lambda that
 * points at the property.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Common.MVVM
{
    public class ObservableItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            // The lambda body must be a plain member access such as () => Name; any other
            // expression fails this cast with InvalidCastException.
            RaisePropertyChanged(((MemberExpression)property.Body).Member.Name);
        }
    }
}
