/*
 * Covers the selection view model's region navigation, the signal grid's load, select and save
 * cycle with live values, and the tray view model's split of pans by sensor position. The grid's
 * starting selection comes from a binary user setting file that LoadGrid writes, and the tests
 * change instrument and application state on the concrete services to make the view models react.
 * Live signal values reach the grid on pool threads, so those checks poll with WaitFor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CalroVex.CommonComponents.Variables;
using CalroVex.InstrumentMercuryTypes.Statuses;
using CalroVex.InstrumentSupport;
using CalroVex.MercuryCommonApplicationService;
using CalroVex.MercuryCommonTestService;
using CalroVex.MercuryCommonViewModels.ViewModel;
using CalroVex.Utils.MainApp;
using Prism.Regions;
using Unity;
using Xunit;

namespace Tests
{
    public class SelectionAndSignalTests : HostTest
    {
        private MercuryInstrument Instrument => (MercuryInstrument)Resolve<IMercuryInstrument>();
        private ApplicationService Application => (ApplicationService)Resolve<IApplicationService>();

        [Fact]
        public void SelectionStartsOnARunningMethodAndItsCommandsNavigateTheRegion()
        {
            // Set before the selection view model is resolved, so it starts on the running method
            // view.
            Instrument.CortexNode.ProcedureRunStatus = MercuryProcedureRunStatus.Running;
            var selection = Resolve<ISelectionViewModel>();
            var region = Resolve<IRegionManager>().Regions["GeneralRegion"];
            Assert.Equal("RunningMethodView", region.ActiveViews.Single());
            selection.AutoSamplerCommand.Execute(null);
            Assert.Equal("AutoSamplerView", region.ActiveViews.Single());
            ((PluginDelegate)Application.PluginDelegate).Model = CalroVex.MercuryDeviceSupport.InstrumentModels.T2500;
            // With the T2500 model set on the plugin delegate, the auto sampler command picks the
            // multi-sample view instead.
            selection.AutoSamplerCommand.Execute(null);
            Assert.Equal("MultiSampleAutoSamplerView", selection.SelectedView);
            selection.GeneralCommand.Execute(null);
            Assert.Equal("GeneralView", region.ActiveViews.Single());
        }

        [Fact]
        public void SignalGridLoadsSelectsSavesAndShowsLiveValues()
        {
            // Signal 6 is for service engineers only, so the operator's saved list loses it.
            var grid = LoadGrid(-1, -2, -3, 1, 2, 6);
            Assert.Equal("Signals [5 of 10]", grid.GridLabel);
            grid.SelectSignalCommand.Execute(null);
            Assert.Equal(new[] { -1, -2, -3, 1, 2 }, Ticked(grid));
            grid.ToggleSelectionsCommand.Execute(null);
            // Toggle inverts the ticks across the ten signals, leaving the five that were not
            // saved (6 is not among them).
            Assert.Equal(new[] { 3, 4, 5, 7, 8 }, Ticked(grid));
            grid.ClearAllCommand.Execute(null);
            Assert.Equal("Signals [0 of 10]", grid.GridLabel);
            // Restore brings the saved ticks back; unticking the first (-1) and showing saves the
            // list, so reloading with no ids reads a file without -1.
            grid.RestoreSelectionsCommand.Execute(null);
            grid.Signals[0].SelectedCheckBox = false;
            grid.ShowSignalsCommand.Execute(null);
            grid = LoadGrid();
            Assert.Equal(new[] { -2, -3, 1, 2 }, grid.Signals.Select(s => s.EnumId));

            ((MercuryTransducer)Instrument.Transducer).BalanceState = BalanceStates.Stabilizing;
            // After the reload, index 2 is signal 1 and index 3 is signal 2; the expected texts
            // put the first array value on signal 1 with two decimals and the second on signal 2
            // with four decimals and a leading #.
            Instrument.CortexNode.RealTimeSignalsStatus = new MercuryRealTimeSignalsStatus(new[] { 25.5f, 3.25f });
            WaitFor(() => grid.Signals[2].Value == "25.50" && grid.Signals[3].Value == "#3.2500");
        }

        [Fact]
        public void SignalGridShowsRawValuesBelowSupervisorConvertedOnesOtherwiseAndMarksMissingOnes()
        {
            // The preferences are static and shared by every test, so the finally block below puts
            // Celsius back.
            var preferences = MainApp.VariablesHandler.VariablePreferences;
            preferences.SetDisplayUnits(UnitQuantity.Temperature, "°F");
            try
            {
                var grid = LoadGrid(1, 2);
                // At Supervisor level the reading of 100 is shown converted as 212.00 °F; signal 2
                // has no entry in the one-value array, so it shows "?".
                Application.UserLevel = UserLevel.Supervisor;
                Instrument.CortexNode.RealTimeSignalsStatus = new MercuryRealTimeSignalsStatus(new[] { 100f });
                WaitFor(() => grid.Signals[0].Value == "212.00" && grid.Signals[0].Units == "°F" && grid.Signals[1].Value == "?");

                // At Advanced level the raw reading keeps its own precision, 100.125, and stays in
                // °C.
                Application.UserLevel = UserLevel.Advanced;
                Instrument.CortexNode.RealTimeSignalsStatus = new MercuryRealTimeSignalsStatus(new[] { 100.125f });
                WaitFor(() => grid.Signals[0].Value == "100.125" && grid.Signals[0].Units == "°C");
            }
            finally
            {
                preferences.SetDisplayUnits(UnitQuantity.Temperature, "°C");
            }
        }

        [Fact]
        public void TraySplitsPansBySensorAndCloseReturnsToThePreviousView()
        {
            var service = Resolve<ITestService>();
            // Pan 1 sits on the reference sensor and pan 2 on the sample sensor, so SamplePans
            // holds pan 2 alone.
            service.Tray = new List<IThermalPan> { new ThermalPan(1, MercurySensorLocation.Reference), new ThermalPan(2, MercurySensorLocation.Sample) };
            var tray = Resolve<ITrayConfigViewModel>();
            Assert.Equal(2, tray.SamplePans.Single().Number);
            var changed = 0;
            tray.PropertyChanged += (sender, args) => changed++;
            // Moving pan 2 to the reference sensor raises two property changes and leaves both
            // pans in ReferencePans.
            service.Tray[1].SensorPosition = MercurySensorLocation.Reference;
            Assert.True(changed == 2 && tray.ReferencePans.Count == 2);

            Application.SetTriosViewContext("Tray");
            // Close returns the view context to what it was before "Tray" was set, here the empty
            // string.
            tray.CloseView.Execute(null);
            Assert.Equal("", Application.ViewContext);
        }

        /// <summary>
        /// Writes the ids as an Int32 count followed by each Int32 into the operator's setting
        /// file; with no ids the file from an earlier save is left as it is.
        /// </summary>
        private SignalViewModel LoadGrid(params int[] saved)
        {
            if (saved.Length > 0)
            {
                using (var writer = new BinaryWriter(File.Create(Application.UserSettingsPath + "Operator _RealTimeSignal.setting")))
                {
                    writer.Write(saved.Length);
                    Array.ForEach(saved, writer.Write);
                }
            }

            // The host's grid view builds it; the module does not register it.
            var grid = Container.Resolve<SignalViewModel>();
            // Flipping the flag raises a change whatever its prior value; the tests rely on that
            // change to make the grid load the saved selection.
            Application.ApplicationInitialized = !Application.ApplicationInitialized;
            return grid;
        }

        /// <summary>
        /// Ticked signal ids in grid order.
        /// </summary>
        private static int[] Ticked(SignalViewModel grid) => grid.Signals.Where(s => s.SelectedCheckBox).Select(s => s.EnumId).ToArray();
    }
}
