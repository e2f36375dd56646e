using System.Collections.ObjectModel;
using System.Windows.Browser;

namespace TeldaLin.GARTEFENClasses
{
    /// <summary>
    /// The list of file rows that a window shows in its data grid and hands to its monitor.
    /// </summary>
    [ScriptableType]
    public class GARTEFENSortableCollection : ObservableCollection<GARTEFENFileItem>
    {
        public GARTEFENFileItem GetItemAt(int index)
        {
            return this[index];
        }
    }
}
