/*
 * Checks the UV-Vis measure screen's rules: the wavelength row limit, blocking while measuring,
 * how one invalid row affects the value list and the measure command, printing with no sample, and
 * that a failing progress event is logged rather than thrown. Each test gets a fresh screen from
 * ScreenTests, opened for a new experiment.
 */
using System;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using Pegasus.Client.Core.Messaging;
using Pegasus.Client.Core.Resources.Localization;
using Pegasus.Common.Contracts.Instrument;
using Pegasus.Common.Contracts.Instrument.TransferObjects;
using Pegasus.Common.Contracts.MeasureEngine;
using Prism.Events;
using Unity;
using Xunit;

namespace Pegasus.Client.Tests
{
    /// <summary>
    /// The rules and error paths the jobs rest on.
    /// </summary>
    public class RuleTests : ScreenTests
    {
        [Fact]
        public void RowsStopAtFortyAndWhileMeasuring()
        {
            // Adds 39 rows, each with value 0, so exactly one more row is still allowed.
            Screen.AddWavelengths(new double[39]);
            Assert.True(ViewModel.AddNewWavelengthCommand.CanExecute(null));
            // Measuring blocks adding a row even while under the limit.
            ViewModel.InstrumentMeasureStatus = InstrumentMeasureStatus.Measuring;
            Assert.False(ViewModel.AddNewWavelengthCommand.CanExecute(null));
            ViewModel.InstrumentMeasureStatus = InstrumentMeasureStatus.Idle;
            // Adds the fortieth row, after which adding is refused.
            Screen.AddWavelengths(0);
            Assert.False(ViewModel.AddNewWavelengthCommand.CanExecute(null));
        }

        [Fact]
        public void InvalidRowAmongValidOnesEmptiesListAndBlocksMeasure()
        {
            Screen.Blank();
            // 900 lies outside the 190–850 range named in the tooltip below.
            Screen.AddWavelengths(220, 900, 260);

            Assert.False(ViewModel.IsWavelengthValid);
            // One invalid row empties the whole list rather than just leaving that row out.
            Assert.Empty(ViewModel.WavelengthValues);
            Assert.Equal(string.Format(Strings.EnterWavelengthRange, 190, 850), ViewModel.HeaderViewModel.MeasureSampleToolTip);
            Assert.False(ViewModel.HeaderViewModel.MeasureCommand.CanExecute(null));

            // Fixing the row restores every value in row order.
            ViewModel.Wavelengths[1].TbValue = 850;

            Assert.Equal(new double[] { 220, 850, 260 }, ViewModel.WavelengthValues);
            Assert.True(ViewModel.HeaderViewModel.MeasureCommand.CanExecute(null));
        }

        [Fact]
        public void PrintWithOnlyABlankWritesNothing()
        {
            Screen.Blank();
            ViewModel.HeaderViewModel.PrintCommand.Execute(null);

            Assert.Empty(Screen.Reports());
        }

        [Fact]
        public void FailingProgressEventIsLoggedNotThrown()
        {
            var log = new LogCapture();
            Screen.Bootstrapper.Container.Resolve<ILoggerFactory>().AddProvider(log);

            // The event's Measurement is null, so its handler fails; the test expects the failure
            // to be logged, not thrown.
            Screen.Bootstrapper.Container.Resolve<IEventAggregator>().GetEvent<SampleMeasurementProgressEvent>().Publish(new EmptyProgressEvent());

            Assert.Contains(log.Messages, i => i.Contains("Object reference"));
            Assert.Empty(ViewModel.SpectralDataList);
        }

        private class EmptyProgressEvent : ISampleMeasurementProgressEvent
        {
            public MeasurementTO Measurement => null;
        }

        /// <summary>
        /// Acts as both provider and logger, so every category writes into the same Messages list.
        /// </summary>
        private class LogCapture : ILoggerProvider, ILogger
        {
            public List<string> Messages { get; } = new List<string>();

            public ILogger CreateLogger(string categoryName) => this;

            public IDisposable BeginScope<TState>(TState state) => null;

            /// <summary>
            /// Only error entries count as enabled.
            /// </summary>
            public bool IsEnabled(LogLevel logLevel) => logLevel == LogLevel.Error;

            public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
            {
                Messages.Add(formatter(state, exception));
            }

            public void Dispose()
            {
            }
        }
    }
}
