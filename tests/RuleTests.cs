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
    public class RuleTests
    {
        [Fact]
        public void RowsStopAtFortyAndWhileMeasuring()
        {
            using (var screen = new UvVisScreen().Open())
            {
                screen.AddWavelengths(new double[39]);
                Assert.True(screen.ViewModel.AddNewWavelengthCommand.CanExecute(null));
                screen.ViewModel.InstrumentMeasureStatus = InstrumentMeasureStatus.Measuring;
                Assert.False(screen.ViewModel.AddNewWavelengthCommand.CanExecute(null));
                screen.ViewModel.InstrumentMeasureStatus = InstrumentMeasureStatus.Idle;
                screen.AddWavelengths(0);
                Assert.False(screen.ViewModel.AddNewWavelengthCommand.CanExecute(null));
            }
        }

        [Fact]
        public void InvalidRowAmongValidOnesEmptiesListAndBlocksMeasure()
        {
            using (var screen = new UvVisScreen().Open())
            {
                screen.Blank();
                screen.AddWavelengths(220, 900, 260);

                Assert.False(screen.ViewModel.IsWavelengthValid);
                Assert.Empty(screen.ViewModel.WavelengthValues);
                Assert.Equal(string.Format(Strings.EnterWavelengthRange, 190, 850), screen.ViewModel.HeaderViewModel.MeasureSampleToolTip);
                Assert.False(screen.ViewModel.HeaderViewModel.MeasureCommand.CanExecute(null));

                screen.ViewModel.Wavelengths[1].TbValue = 850;

                Assert.Equal(new double[] { 220, 850, 260 }, screen.ViewModel.WavelengthValues);
                Assert.True(screen.ViewModel.HeaderViewModel.MeasureCommand.CanExecute(null));
            }
        }

        [Fact]
        public void PrintWithOnlyABlankWritesNothing()
        {
            using (var screen = new UvVisScreen().Open())
            {
                screen.Blank();
                screen.ViewModel.HeaderViewModel.PrintCommand.Execute(null);

                Assert.Empty(screen.Reports());
            }
        }

        [Fact]
        public void FailingProgressEventIsLoggedNotThrown()
        {
            using (var screen = new UvVisScreen())
            {
                var log = new LogCapture();
                screen.Bootstrapper.Container.Resolve<ILoggerFactory>().AddProvider(log);
                screen.Open();

                screen.Bootstrapper.Container.Resolve<IEventAggregator>().GetEvent<SampleMeasurementProgressEvent>().Publish(new EmptyProgressEvent());

                Assert.Contains(log.Messages, i => i.Contains("Object reference"));
                Assert.Empty(screen.ViewModel.SpectralDataList);
            }
        }

        private class EmptyProgressEvent : ISampleMeasurementProgressEvent
        {
            public MeasurementTO Measurement => null;
        }

        private class LogCapture : ILoggerProvider, ILogger
        {
            public List<string> Messages { get; } = new List<string>();

            public ILogger CreateLogger(string categoryName) => this;

            public IDisposable BeginScope<TState>(TState state) => null;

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
