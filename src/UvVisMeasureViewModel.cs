/*
 * Backs the UV-Vis measurement screen: it keeps the user's list of readout wavelengths, the
 * analytical and baseline wavelength options and the optional result columns, checks them, and
 * writes the choices back into the stored arguments of the latest sample measurement. Any edit to
 * a wavelength row reaches UpdateWavelengthSettingsByMeasurementData through
 * OnWavelengthCollectionChanged or OnItemPropertyChanged. That method rebuilds WavelengthValues,
 * sets IsWavelengthValid, recomputes each sample's absorbances and, when the list is valid, asks
 * for a save. The parameterless UpdateBlobData waits 800 ms behind a shared flag, then runs the
 * list overload on the UI thread. The three validity setters re-query the header's Blank and
 * Measure commands and switch their tooltips.
 */
using DataVectorOperations;
using Pegasus.Client.Core.Resources.Localization;
using NServiceKit.Text;
using Pegasus.Client.Core.Domain.DataExtraction;
using Pegasus.Client.Core.Infrastructure;
using Pegasus.Client.Core.Messaging;
using Pegasus.Client.Core.ViewObjects;
using Pegasus.Client.Modules.AppBase;
using Pegasus.Client.Modules.UvVis.Properties;
using Pegasus.Common.Contracts.Instrument;
using Pegasus.Common.Contracts.Instrument.TransferObjects;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Pegasus.Client.Core.Domain;
using Pegasus.Common.Utilities;

namespace Pegasus.Client.Modules.UvVis
{
    public class UvVisMeasureViewModel : ViewModelBase<UvVisSpectralData>
    {
        /// <summary>
        /// True from the moment a delayed save is scheduled until that save finishes, so any save
        /// requests made during that time are dropped; ResetWhenExit clears it.
        /// </summary>
        private bool _isUpdatingBlobData;

        /// <summary>
        /// Holds the resolved nanometre values of the valid rows; it is emptied when any row is out
        /// of range, and it is the list saved under "uvvislist".
        /// </summary>
        private List<double> _wavelengthValues;

        public List<double> WavelengthValues
        {
            // Created on first read so that the Clear in UpdateWavelengthSettingsByMeasurementData
            // never sees null.
            get => _wavelengthValues ?? (_wavelengthValues = new List<double>());
            private set => _wavelengthValues = value;
        }

        private int _analyticalWavelength = 220;

        private bool _isAnalyticalWavelengthValid = true;

        public bool IsAnalyticalWavelengthValid
        {
            get => _isAnalyticalWavelengthValid;
            set
            {
                // The header commands are re-queried so Blank and Measure follow this flag; the
                // tooltip reflects whichever of the three validity setters ran last, not all three
                // together.
                SetProperty(ref _isAnalyticalWavelengthValid, value);
                RaisePropertyChanged(nameof(IsAnalyticalWavelengthValid));
                HeaderViewModel.BlankCommand?.RaiseCanExecuteChanged();
                HeaderViewModel.MeasureCommand?.RaiseCanExecuteChanged();
                SetToolTips(value);
            }
        }

        public int AnalyticalWavelength
        {
            get => _analyticalWavelength;
            set
            {
                // The value is stored even when it is out of range; only the flag below records
                // that it is out of range, through the IsValidWavelength check on its double form.
                SetProperty(ref _analyticalWavelength, value);

                IsAnalyticalWavelengthValid = ((double)value).IsValidWavelength();
                RaisePropertyChanged(nameof(IsAnalyticalWavelengthValid));
            }
        }

        private bool _isAnalyticalWavelengthChecked;

        public bool IsAnalyticalWavelengthChecked
        {
            get => _isAnalyticalWavelengthChecked;
            set
            {
                SetProperty(ref _isAnalyticalWavelengthChecked, value);

                // The analytical wavelength and auto pathlength options exclude each other.
                // Checking this one clears the other, and the other setter then sees this one true
                // and auto false, so the two setters do not loop.
                if (IsAnalyticalWavelengthChecked && IsAutoPathlengthChecked)
                {
                    IsAutoPathlengthChecked = false;
                }

                // Turning the option off while an invalid value is entered restores 220 and its
                // validity; the change is raised even when 220 was kept, so the text box shows it.
                if (!value && !IsAnalyticalWavelengthValid)
                {
                    AnalyticalWavelength = 220;
                    RaisePropertyChanged(nameof(AnalyticalWavelength));
                }
            }
        }

        private bool _isAutoPathlengthChecked;

        public bool IsAutoPathlengthChecked
        {
            get => _isAutoPathlengthChecked;
            set
            {
                // Mirror of the rule in IsAnalyticalWavelengthChecked: checking auto pathlength
                // clears the analytical wavelength option.
                SetProperty(ref _isAutoPathlengthChecked, value);

                if (IsAnalyticalWavelengthChecked && IsAutoPathlengthChecked)
                {
                    IsAnalyticalWavelengthChecked = false;
                }
            }
        }

        private bool _isBaselineWavelengthValid = true;

        public bool IsBaselineWavelengthValid
        {
            get => _isBaselineWavelengthValid;
            set
            {
                SetProperty(ref _isBaselineWavelengthValid, value);
                RaisePropertyChanged(nameof(IsBaselineWavelengthValid));
                HeaderViewModel.BlankCommand?.RaiseCanExecuteChanged();
                HeaderViewModel.MeasureCommand?.RaiseCanExecuteChanged();
                SetToolTips(value);
            }
        }

        /// <summary>
        /// Default 750; the same value is restored when baseline correction is turned off while an
        /// invalid value is entered.
        /// </summary>
        private int _baseLineCorrectionWavelength = 750;

        public int BaseLineCorrectionWavelength
        {
            get => _baseLineCorrectionWavelength;
            set
            {
                SetProperty(ref _baseLineCorrectionWavelength, value);

                // As with the analytical wavelength, an out-of-range value is kept, and only the
                // validity flag, the header commands and the tooltips change.
                IsBaselineWavelengthValid = ((double)value).IsValidWavelength();
                RaisePropertyChanged(nameof(IsBaselineWavelengthValid));
            }
        }

        private bool _isBaselineCorrectionChecked;

        public bool IsBaselineCorrectionChecked
        {
            get => _isBaselineCorrectionChecked;
            set
            {
                SetProperty(ref _isBaselineCorrectionChecked, value);

                // Turning baseline correction off while an invalid value is entered restores 750
                // and its validity, as with the analytical wavelength.
                if (!value && !IsBaselineWavelengthValid)
                {
                    BaseLineCorrectionWavelength = 750;
                    RaisePropertyChanged(nameof(BaseLineCorrectionWavelength));
                }
            }
        }

        private bool _isWavelengthValid = true;

        public bool IsWavelengthValid
        {
            get => _isWavelengthValid;
            set
            {
                SetProperty(ref _isWavelengthValid, value);
                RaisePropertyChanged(nameof(IsWavelengthValid));
                // HeaderViewModel is null-checked here, so this setter can run before the header
                // exists.
                HeaderViewModel?.BlankCommand?.RaiseCanExecuteChanged();
                HeaderViewModel?.MeasureCommand?.RaiseCanExecuteChanged();
                SetToolTips(value);
            }
        }

        /// <summary>
        /// The optional result columns; UpdateExperimentWithHistoryData rebuilds them, and the
        /// names of the checked ones are saved under "DynamicColumns".
        /// </summary>
        private ObservableCollection<DynamicColumn> _dynamicColumnSource;

        public ObservableCollection<DynamicColumn> DynamicColumnSource
        {
            get => _dynamicColumnSource;
            set => SetProperty(ref _dynamicColumnSource, value);
        }

        public DelegateCommand AddNewWavelengthCommand { get; }

        /// <summary>
        /// Together with WavelengthEnd, this is the 190–850 range shown in the out-of-range
        /// tooltip.
        /// </summary>
        public override int WavelengthStart { get; protected set; } = 190;

        public override int WavelengthEnd { get; protected set; } = 850;

        private ObservableCollection<WavelengthContainer> _wavelengths;

        public ObservableCollection<WavelengthContainer> Wavelengths
        {
            get => _wavelengths;
            set => SetProperty(ref _wavelengths, value);
        }

        public DelegateCommand<WavelengthContainer> DeleteWavelengthCommand { get; }

        private DelegateCommand<DynamicColumn> _toggleCheckColumnCommand;

        public DelegateCommand<DynamicColumn> ToggleCheckColumnCommand
        {
            get => _toggleCheckColumnCommand;
            set => SetProperty(ref _toggleCheckColumnCommand, value);
        }


        public UvVisMeasureViewModel(
            IMeasureEngineClient measureEngineClient,
            IRegionManager regionManager,
            IEventAggregator eventAggregator,
            IDialogService dialogService,
            IDataEngineClient dataEngineClient)
            : base(measureEngineClient, regionManager, eventAggregator, dialogService, dataEngineClient)
        {
            ApplicationMajorType = "UVVis";
            ApplicationType = "UVVis";

            HeaderViewModel.ExperimentName = Strings.DefaultUVVisExperimentName;
            HeaderViewModel.NameBaseEnabled = false;

            // Only this collection instance carries the CollectionChanged handler; assigning
            // another one through the Wavelengths setter would leave edits to its rows unobserved.
            Wavelengths = new Core.Controls.ObservableRangeCollection<WavelengthContainer>();
            Wavelengths.CollectionChanged += OnWavelengthCollectionChanged;

            // CanAddNewWavelength depends on the row count, so the add and delete handlers
            // re-raise its CanExecuteChanged after each change.
            AddNewWavelengthCommand = new DelegateCommand(AddNewWavelength, CanAddNewWavelength);
            DeleteWavelengthCommand = new DelegateCommand<WavelengthContainer>(DeleteWavelength);
            ToggleCheckColumnCommand = new DelegateCommand<DynamicColumn>(ToggleCheckProcess);
        }

        /// <summary>
        /// Remove raises CollectionChanged, which has already recomputed everything;
        /// WavelengthValues is then replaced by the list from ToValueList before the add button is
        /// re-queried.
        /// </summary>
        private void DeleteWavelength(WavelengthContainer wavelength)
        {
            Wavelengths.Remove(wavelength);

            WavelengthValues = Wavelengths.ToValueList();

            AddNewWavelengthCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// True shows the normal measure and blank tooltips; false shows the range message
        /// formatted with WavelengthStart and WavelengthEnd, for example 190 and 850.
        /// </summary>
        private void SetToolTips(bool value)
        {
            if (value)
            {
                HeaderViewModel.MeasureSampleToolTip = Strings.ToolTipsMeasure;
                HeaderViewModel.MeasureBlankToolTip = Strings.ToolTipsBlank;
            }
            else
            {
                HeaderViewModel.MeasureSampleToolTip = string.Format(Strings.EnterWavelengthRange, WavelengthStart, WavelengthEnd);
                HeaderViewModel.MeasureBlankToolTip = string.Format(Strings.EnterWavelengthRange, WavelengthStart, WavelengthEnd);
            }
        }

        /// <summary>
        /// Handlers are attached to added rows and detached from removed ones, so a deleted row's
        /// later edits trigger nothing; every change then leads to a full recompute.
        /// </summary>
        private void OnWavelengthCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (WavelengthContainer wavelength in e.NewItems)
                {
                    wavelength.PropertyChanged += OnItemPropertyChanged;
                }
            }

            if (e.OldItems != null)
            {
                foreach (WavelengthContainer wavelength in e.OldItems)
                {
                    wavelength.PropertyChanged -= OnItemPropertyChanged;
                }
            }

            UpdateWavelengthSettingsByMeasurementData();
        }

        /// <summary>
        /// Any property change on a row, including IsFocus, leads to a full recompute and possibly
        /// a save.
        /// </summary>
        private void OnItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            UpdateWavelengthSettingsByMeasurementData();
        }

        public override void UpdateExperimentWithMeasurementData(MeasurementTO measurementTo, bool isAfterBlank)
        {
            base.UpdateExperimentWithMeasurementData(measurementTo, isAfterBlank);

            // The base processes the measurement first; the recompute then runs on the UI thread
            // because it edits the bound sample list.
            Core.Infrastructure.Extensions.RunOnUI(UpdateWavelengthSettingsByMeasurementData);
        }

        public override void UpdateExperimentWithHistoryData(List<MeasurementTO> measurementTos)
        {
            // The last Sample-type measurement supplies the history; the steps below treat a null
            // spectral result as no history.
            MeasurementTO lastMt = measurementTos.LastOrDefault(i => i.MeasurementType == MeasurementType.Sample.ToString());

            var lastSpectralData = lastMt.ToUvVisSpectralData();

            // Each column starts from the defaults of GetUvVisDynamicColumns. It is checked only
            // if its name appears in the stored sample's DynamicColumns; with no data or no stored
            // list, the defaults stay.
            DynamicColumnSource = new ObservableCollection<DynamicColumn>(DomainHelper.GetUvVisDynamicColumns().Select(i =>
            {
                if (lastSpectralData == null)
                {
                    return i;
                }

                if (lastSpectralData.DynamicColumns == null)
                {
                    return i;
                }

                i.IsChecked = lastSpectralData.DynamicColumns.Contains(i.ColumnName);
                return i;
            }));

            // Without stored wavelengths, the rows are left as they are.
            if (lastSpectralData?.UvVisWavelength == null)
            {
                return;
            }

            Core.Infrastructure.Extensions.RunOnUI(() =>
            {
                // Adding the rows raises CollectionChanged, which hooks each row's handler and
                // recomputes; the explicit call below recomputes once more afterwards.
                Wavelengths.AddRange(lastSpectralData.UvVisWavelength.Select(i => new WavelengthContainer()
                {
                    Nanometers = i,
                }));

                UpdateWavelengthSettingsByMeasurementData();
            });
        }

        private void UpdateWavelengthSettingsByMeasurementData()
        {
            WavelengthValues.Clear();
            bool isValid = true;

            // Example: rows (254, text 254), (empty, empty) and (254, text 900 out of range) give
            // WavelengthValues [254] until the third row, which clears the list, marks it invalid
            // and stops the loop.
            foreach (WavelengthContainer wavelength in Wavelengths)
            {
                // A row counts only when it has both a resolved value (Nanometers) and entered
                // text (TbValue) in the valid range; rows that are empty or still unresolved add
                // nothing and do not mark the list invalid.
                if (wavelength.Nanometers != null && wavelength.TbValue != null && wavelength.TbValue.Value.IsValidWavelength())
                {
                    WavelengthValues.Add(wavelength.Nanometers.Value);
                }
                else if (wavelength.Nanometers == null && wavelength.TbValue != null)
                {
                    if (!wavelength.TbValue.Value.IsValidWavelength())
                    {
                        isValid = false;
                        WavelengthValues.Clear();

                        break;
                    }
                }
                else if (wavelength.Nanometers != null && wavelength.TbValue != null)
                {
                    if (!wavelength.TbValue.Value.IsValidWavelength())
                    {
                        isValid = false;
                        WavelengthValues.Clear();

                        break;
                    }
                }
            }

            IsWavelengthValid = isValid;

            // Each sample's absorbance list is rebuilt with one entry per row, in row order and
            // with null for rows that don't count, so the columns line up with the rows; this runs
            // even when the list is invalid.
            foreach (var item in SpectralDataList)
            {
                if (item.IsSample)
                {
                    item.UvVisAbsorbance.Clear();

                    foreach (var wavelength in Wavelengths)
                    {
                        if (wavelength.Nanometers != null && wavelength.TbValue != null && wavelength.TbValue.Value.IsValidWavelength())
                        {
                            // The absorbance is read from the sample's data vector at the row's
                            // nanometre value and rounded to three decimals, for example 0.12345
                            // becomes 0.123.
                            VectorTools.ExtractElement(item.DataVector, wavelength.Nanometers.Value, out double absorb);
                            item.UvVisAbsorbance.Add(Math.Round(absorb, 3));
                        }
                        else
                        {
                            item.UvVisAbsorbance.Add(null);
                        }
                    }
                }
            }

            // Only a valid list is saved, so an out-of-range entry never overwrites the stored
            // wavelengths.
            if (IsWavelengthValid)
            {
                UpdateBlobData();
            }

            // Raised because the samples' contents changed in place, so bound views re-read the
            // list.
            RaisePropertyChanged(nameof(SpectralDataList));
        }

        private void AddNewWavelength()
        {
            if (Wavelengths.Count > 0)
            {
                // Focus is cleared from every existing row, so only the new empty row takes the
                // input focus.
                foreach (var wavelength in Wavelengths)
                {
                    wavelength.IsFocus = false;
                }
            }

            Wavelengths.Add(new WavelengthContainer()
            {
                IsFocus = true,
            });

            WavelengthValues = Wavelengths.ToValueList();

            AddNewWavelengthCommand.RaiseCanExecuteChanged();
        }

        private bool CanAddNewWavelength()
        {
            // At most 40 rows are allowed, and adding is blocked while measuring or blanking; if
            // Wavelengths is null, the comparison is false and the command is disabled.
            return Wavelengths?.Count < 40 && InstrumentMeasureStatus != InstrumentMeasureStatus.Measuring && InstrumentMeasureStatus != InstrumentMeasureStatus.Blanking;
        }

        /// <summary>
        /// Flips the column's check, asks for a delayed save, and raises the change so the bound
        /// column list refreshes.
        /// </summary>
        private void ToggleCheckProcess(DynamicColumn dynamicColumn)
        {
            if (dynamicColumn.IsChecked)
            {
                dynamicColumn.IsChecked = false;
            }
            else
            {
                dynamicColumn.IsChecked = true;
            }

            UpdateBlobData();
            RaisePropertyChanged(nameof(DynamicColumnSource));
        }

        /// <summary>
        /// Later requests made during the 800 ms wait are dropped, but the save reads
        /// WavelengthValues only after the wait, so edits made within that window are still
        /// included.
        /// </summary>
        private void UpdateBlobData()
        {
            if (_isUpdatingBlobData)
            {
                return;
            }

            _isUpdatingBlobData = true;

            Task.Run(async () =>
                {
                    await Task.Delay(800);
                    try
                    {
                        // Wavelengths are cast to int, truncating any fraction, so 254.7 is saved
                        // as 254. The write runs on the window's thread, which edits the lists.
                        Core.Infrastructure.Extensions.RunOnUI(() => UpdateBlobData(WavelengthValues.Select(i => (int)i).ToList()));
                    }
                    finally
                    {
                        // The flag is cleared once the write ends, failed or not, so another change
                        // made while it runs starts no second write until the next edit.
                        _isUpdatingBlobData = false;
                    }
                });
        }

        /// <summary>
        /// Targets the last Sample measurement. Its Blob decodes to a dictionary whose
        /// "WorkflowArgs" entry is a string serialized twice, so two DeserializeFromString calls
        /// are needed to reach the key–value arguments.
        /// </summary>
        public void UpdateBlobData(List<int> wavelengthList)
        {
            var measurementTos = AppProcessor.MeasurementTOs;

            if (measurementTos == null || measurementTos.All(m => m.MeasurementType != MeasurementType.Sample.ToString()))
            {
                return;
            }

            MeasurementTO sampleMeasureTo = measurementTos.Last(m => m.MeasurementType == MeasurementType.Sample.ToString());

            var blobDic = sampleMeasureTo.Blob.DeserializeDictionaryFromBytes();

            if (!blobDic.ContainsKey("WorkflowArgs"))
            {
                return;
            }

            string json = (string)blobDic["WorkflowArgs"];
            var workflowArgs = TypeSerializer.DeserializeFromString<Dictionary<string, string>>(TypeSerializer.DeserializeFromString<string>(json));
            if (workflowArgs == null)
            {
                return;
            }

            bool isChanged = false;

            if (workflowArgs.ContainsKey("uvvislist"))
            {
                // SequenceEqual is order-sensitive, so the same wavelengths in a new order also
                // count as a change and are rewritten.
                if (!TypeSerializer.DeserializeFromString<int[]>(workflowArgs["uvvislist"]).SequenceEqual(wavelengthList))
                {
                    workflowArgs["uvvislist"] = TypeSerializer.SerializeToString(wavelengthList);
                    isChanged = true;
                }
            }
            else
            {
                workflowArgs.Add("uvvislist", TypeSerializer.SerializeToString(wavelengthList));
                isChanged = true;
            }

            // The checked column names are taken in display order and compared in the same
            // order-sensitive way as the wavelengths.
            List<string> checkedColumns = DynamicColumnSource.Where(i => i.IsChecked).Select(i => i.ColumnName).ToList();

            if (workflowArgs.ContainsKey("DynamicColumns"))
            {
                if (!TypeSerializer.DeserializeFromString<string[]>(workflowArgs["DynamicColumns"]).SequenceEqual(checkedColumns))
                {
                    workflowArgs["DynamicColumns"] = TypeSerializer.SerializeToString(checkedColumns);
                    isChanged = true;
                }
            }
            else
            {
                workflowArgs.Add("DynamicColumns", TypeSerializer.SerializeToString(checkedColumns));
                isChanged = true;
            }

            // When both stored lists already match, nothing is written locally or to the data
            // engine.
            if (!isChanged)
            {
                return;
            }

            // The arguments are encoded again in the same two layers so the next read decodes
            // them. The local Blob is also updated, so later comparisons see the new values.
            json = TypeSerializer.SerializeToString(workflowArgs);

            blobDic["WorkflowArgs"] = TypeSerializer.SerializeToString(json);
            sampleMeasureTo.Blob = blobDic.SerializeToBytes();
            DataEngineClient.UpdateMeasurementBlobData(sampleMeasureTo.Id, blobDic);
        }

        public override void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback)
        {
            // Leaving this screen is always allowed, without a prompt.
            continuationCallback.Invoke(true);
        }

        protected override void ResetWhenExit()
        {
            // Clearing the rows triggers a recompute; resetting the flag lets the next visit
            // schedule saves even if an earlier delayed save is still pending.
            Wavelengths?.Clear();
            _isUpdatingBlobData = false;
        }
    }
}
