/*
 * Base class that lets derived objects notify bindings of property changes by name.
 */
using GalaSoft.MvvmLight;
using System.ComponentModel;

namespace NemoClient.View.CallWindows
{
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChangedEvent(string propertyName)
        {
            // Copying the delegate first keeps it from becoming null between check and call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
