/*
 * Base class that raises PropertyChanged, with the compiler filling in the name of the calling
 * member.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace RentaRel.archITekt.Sdo.Core
{
    public class NotifyingPropertyChangedObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The null-conditional call makes raising the event harmless when nobody has
            // subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
