/*
 * Base for view models; with CallerMemberName, a setter that calls OnPropertyChanged() with no
 * argument raises the event for its own property name.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Sharp.Infra.ViewModelHelpers
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
