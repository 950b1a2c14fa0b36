/*
 * Tests the calibration view models against the host's calibration service: the add-set dialog,
 * the calibration tab selection view model and a small subclass of the base calibration data tab.
 * Each test registers calibration summaries through Known, which puts them in the service's
 * AllCalibrations list. The test then drives dialog and tab commands and checks the results in the
 * service and in the instrument's cortex node. State set partway through a test, such as the user
 * level or the run status, stays in effect for the later assertions of that test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalroVex.InstrumentMercury.Nodes;
using CalroVex.InstrumentSupport;
using CalroVex.MercuryCommonApplicationService;
using CalroVex.MercuryCommonCalibrationService;
using CalroVex.MercuryCommonCalibrationService.Enums;
using CalroVex.MercuryCommonViewModels.ViewModel;
using CalroVex.MercuryCommonViewModels.ViewModel.CalibrationViewModels;
using Prism.Services.Dialogs;
using Unity;
using Xunit;

namespace Tests
{
    public class CalibrationTests : HostTest
    {
        private MercuryInstrument Instrument => (MercuryInstrument)Resolve<IMercuryInstrument>();
        private ICalibrationService Calibrations => Resolve<ICalibrationService>();

        /// <summary>
        /// Two calibrations are applied and one user set named "Taken" already exists, so both the
        /// description filtering and the duplicate-name check can be tested.
        /// </summary>
        [Fact]
        public void AddSetDialogDescribesTheAppliedCalibrationsAndSavesOnlyAFreeName()
        {
            var temperature = Known(CalibrationTypes.Temperature);
            Calibrations.TriosPluginDelegate.ApplyCalibration(new[] { temperature, Known(CalibrationTypes.Component) }, true);
            Calibrations.AddCalibrationSet(new CalSet(CalSetType.User, "Taken", null));
            var closed = 0;
            Resolve<IDialogService>().ShowDialog("CalSetAddDialog", new DialogParameters("title=Add set"), result => closed++);
            var dialog = Resolve<ICalSetAddViewModel>();
            // At the starting user level only the temperature calibration is described; after the
            // user level is raised to Advanced, the component calibration is described as well.
            Assert.StartsWith("Temperature ", Assert.Single(dialog.Descriptions));
            ((ApplicationService)Resolve<IApplicationService>()).UserLevel = UserLevel.Advanced;
            Assert.Equal(2, dialog.Descriptions.Count);

            dialog.CalSetToSave.Name = "Taken";
            // "Taken" matches the existing set, so saving is refused until the name is free.
            Assert.False(dialog.SaveSet.CanExecute(null));
            dialog.CalSetToSave.Name = "Mine";
            dialog.SaveSet.Execute(null);
            // "Taken" is at index 0, so the new set "Mine" is at index 1, and it records the GUID
            // of the applied temperature response.
            Assert.Equal(temperature.InstrumentResponse.GUID, Calibrations.UserCalibrationSets[1].Calibrations[CalibrationTypes.Temperature]);
            // Reopening with null parameters and cancelling still runs the close callback, which
            // brings closed to 2, but it adds no set.
            Resolve<IDialogService>().ShowDialog("CalSetAddDialog", null, result => closed++);
            dialog.Cancel.Execute(null);
            Assert.Equal(2, closed);
            Assert.Equal(2, Calibrations.UserCalibrationSets.Count);
        }

        [Fact]
        public void CalibrationTabTextFollowsTheInstrumentTypeAndTheOtherTabsResolve()
        {
            // The calibration setup text is asserted for the TGA instrument type. The Mfg and
            // Service tabs must share the resolved calibration service as their Model.
            Instrument.GetInstrumentType = MercuryInstrumentTypes.TGA;
            Assert.Equal("Calibration setup", Resolve<ICalibrationTabSelectionViewModel>().CalSetupText);
            Assert.Same(Calibrations, Resolve<IMfgTabViewModel>().Model);
            Assert.Same(Calibrations, Resolve<IServiceTabViewModel>().Model);
        }

        [Fact]
        public void CalibrationTabSetsUnsetsDeletesAndTracksTheSelectedSet()
        {
            var first = Known(CalibrationTypes.Temperature);
            var second = Known(CalibrationTypes.Temperature);
            var cortex = Instrument.CortexNode;
            // An idle procedure status is needed for SetCalibration to run; the end of the test
            // shows that Running blocks it.
            cortex.ProcedureRunStatus = MercuryProcedureRunStatus.Idle;
            var tab = Container.Resolve<CalibrationTab>();
            tab.SetCalibration.Execute(first);
            Assert.True(first.IsApplied);
            Assert.Same(Calibrations.DefaultCalibrationSet, tab.SelectedCalSet);
            // Adding a user set whose temperature entry is first's GUID makes the tab select that
            // set in place of the default set.
            Calibrations.AddCalibrationSet(new CalSet(CalSetType.User, "Mine", new Dictionary<CalibrationTypes, Guid> { { CalibrationTypes.Temperature, first.InstrumentResponse.GUID } }));
            Assert.Equal("Mine", tab.SelectedCalSet.Name);

            tab.LastSelectedCalData = first;
            // The applied calibration (first) cannot be deleted, but the unapplied second can, so
            // Shown is left with only first.
            Assert.False(tab.DeleteCalData.CanExecute(null));
            tab.LastSelectedCalData = second;
            tab.DeleteCalData.Execute(null);
            Assert.Equal(new[] { first }, tab.Shown);

            // Unsetting empties the cortex node's applied list, and the selection falls back to
            // the default set.
            tab.UnsetCalibration.Execute(first);
            Assert.Empty(cortex.AppliedCalibrations);
            Assert.Same(Calibrations.DefaultCalibrationSet, tab.SelectedCalSet);
            tab.SaveSelectedCalSet.Execute(null);
            Assert.Equal("Instrument control", ((IDialogAware)Resolve<ICalSetAddViewModel>()).Title);

            // An invalid summary is not applied even though the command runs.
            tab.SetCalibration.Execute(Known(CalibrationTypes.Weight, false));
            Assert.Empty(cortex.AppliedCalibrations);
            cortex.ProcedureRunStatus = MercuryProcedureRunStatus.Running;
            Assert.False(tab.SetCalibration.CanExecute(null));
        }

        /// <summary>
        /// Every summary gets a fresh response GUID, so two summaries of the same type stay
        /// distinct. Pass valid false to get one that SetCalibration does not apply.
        /// </summary>
        private CalibrationSummary Known(CalibrationTypes type, bool valid = true)
        {
            var summary = new CalibrationSummary(new CalibrationResponse(type, Guid.NewGuid(), valid), DateTime.Now);
            Calibrations.AllCalibrations.Add(summary);
            return summary;
        }

        // A calibration data tab as a host writes one.
        public class CalibrationTab : BaseCalibrationDataTabViewModel
        {
            public List<ICalibrationSummaryBase> Shown { get; private set; }

            /// <summary>
            /// UpdateLists copies the service's list into Shown so the tests can read what the tab
            /// lists. The selection hooks are left empty.
            /// </summary>
            protected override void UpdateLists() => Shown = Model.AllCalibrations.ToList();

            protected override void InitializeSelected()
            {
            }

            protected override void UpdateSelectedCalibrations()
            {
            }

            protected override void UpdateSelectedCalSets()
            {
            }
        }
    }
}
