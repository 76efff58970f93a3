using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DataVectorOperations;
using Pegasus.Client.Core.ViewObjects;
using Prism.Mvvm;

namespace Pegasus.Client.Modules.AppBase
{
    /// <summary>
    /// The spectra chart: the series of the selected rows.
    /// </summary>
    public class ChartViewModel : BindableBase
    {
        private readonly IEnumerable<UvVisSpectralData> _rows;

        private bool _isOverlayMode;

        public ChartViewModel(IEnumerable<UvVisSpectralData> rows)
        {
            _rows = rows;
        }

        /// <summary>
        /// In overlay mode a new measurement is drawn over the ones shown.
        /// </summary>
        public bool IsOverlayMode
        {
            get => _isOverlayMode;
            set => SetProperty(ref _isOverlayMode, value);
        }

        public ObservableCollection<Guid> SelectedSpectralRowIds { get; } = new ObservableCollection<Guid>();

        public ObservableCollection<DataVector> Series { get; } = new ObservableCollection<DataVector>();

        /// <summary>
        /// Rebuilds the series from the spectra of the selected rows.
        /// </summary>
        public void PopulateSeries()
        {
            Series.Clear();

            foreach (var row in _rows.Where(i => SelectedSpectralRowIds.Contains(i.Id)))
            {
                Series.Add(row.DataVector);
            }
        }
    }
}
