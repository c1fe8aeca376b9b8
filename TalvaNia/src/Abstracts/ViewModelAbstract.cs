/*
 * Base for view models that raises PropertyChanged only when a setter really changes its backing
 * field, with the property name filled in by the compiler from the calling setter.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace TalvaNia.Abstracts
{
    /// <summary>
    /// Base dos view models: avisa a tela de cada propriedade alterada.
    /// </summary>
    public abstract class ViewModelAbstract : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Uses the type's default equality, so assigning an equal value (for example a string
            // with the same text) raises no event.
            if (EqualityComparer<T>.Default.Equals(field, value))
                return;
            field = value;
            OnPropertyChanged(propertyName);
        }

        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
