/*
 * Base for bindable types: a subclass calls OnPropertyChanged with a property's name after
 * changing it.
 */
using System.ComponentModel;

namespace GarsaZa.Commons
{
    public abstract class AbstractNotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null, and nothing is raised.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
