/*
 * Bindable report-column entry for the Columns menu: name, sort order and tick state. Each raises
 * a change through SetProperty so bound menu items update. DomainHelper reads a fresh list of them
 * from the shipped data file.
 */
using Prism.Mvvm;

namespace Pegasus.Client.Core.ViewObjects
{
    /// <summary>
    /// A report column that can be ticked in the Columns menu.
    /// </summary>
    public class DynamicColumn : BindableBase
    {
        private string _columnName;

        private int _order;

        private bool _isChecked;

        public string ColumnName
        {
            get => _columnName;
            set => SetProperty(ref _columnName, value);
        }

        public int Order
        {
            get => _order;
            set => SetProperty(ref _order, value);
        }

        public bool IsChecked
        {
            get => _isChecked;
            set => SetProperty(ref _isChecked, value);
        }
    }
}
