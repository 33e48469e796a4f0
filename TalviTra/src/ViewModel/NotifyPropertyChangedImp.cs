/*
 * Base class for the view models. UpdateProper stores a new value and raises PropertyChanged under
 * the name of the calling property, which CallerMemberName supplies.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace TalviTra.ViewModel
{
    public class NotifyPropertyChangedImp : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([CallerMemberName]String propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void UpdateProper<T>(ref T properValue, T newValue, [CallerMemberName]String properName = "")
        {
            // The static object.Equals treats two nulls as equal. Setting "" over "" raises no
            // event.
            if (Equals(properValue, newValue))
            {
                return;
            }
            else
            {
                properValue = newValue;
                OnPropertyChanged(properName);
            }
        }
    }
}
