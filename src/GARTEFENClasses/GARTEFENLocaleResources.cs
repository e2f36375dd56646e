using System.ComponentModel;
using TeldaLin.Resources;

namespace TeldaLin.GARTEFENClasses
{
    /// <summary>
    /// Holds the LocaleResource that the windows' texts follow; App.SetLocaleConfiguration sets it
    /// anew after changing the culture, and bindings on LocaleResourceConfig refresh.
    /// </summary>
    public class GARTEFENLocaleResources : INotifyPropertyChanged
    {
        private LocaleResource _LocaleResourceConfig = new LocaleResource();

        public LocaleResource LocaleResourceConfig
        {
            get { return _LocaleResourceConfig; }
            set
            {
                _LocaleResourceConfig = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("LocaleResourceConfig"));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
