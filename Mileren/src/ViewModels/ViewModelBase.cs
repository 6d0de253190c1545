using System.ComponentModel;
using Xamarin.Forms;

namespace Mileren.ViewModels
{
    /// <summary>
    /// Base of every view model: raises PropertyChanged for the bindings and holds the page's
    /// navigation when the page hands it over.
    /// </summary>
    public class ViewModelBase : INotifyPropertyChanged
    {
        protected INavigation navigation;

        public INavigation Navigation => navigation;

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
