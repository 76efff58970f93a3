using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DataVectorOperations;
using Pegasus.Client.Core.ViewObjects;

namespace Pegasus.Client.Modules.AppBase
{
    /// <summary>
    /// The spectra chart: the series of the selected rows.
    /// </summary>
    public class ChartViewModel
    {
        private readonly IEnumerable<UvVisSpectralData> _rows;

        public ChartViewModel(IEnumerable<UvVisSpectralData> rows)
        {
            _rows = rows;
        }

        /// <summary>
        /// In overlay mode a new measurement is drawn over the ones shown.
        /// </summary>
        public bool IsOverlayMode { get; set; }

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
