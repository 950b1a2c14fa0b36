/*
 * Exercises segment editing through the test service, which holds the list of tests, the current
 * test and the editing flags, and through the view models whose edit, cancel, skip and add
 * commands act on it. Each test builds tests with AddTest, which registers them in the service,
 * then drives a view model and checks the segment types, the segment count, the ProcedureId and
 * the editing flags. Cases about a running procedure first start the test on the concrete
 * execution service, so the view models see it as running. ProcedureId changing is how the tests
 * tell that an edit was applied.
 */
using System;
using System.Linq;
using CalroVex.InstrumentSupport;
using CalroVex.MercuryCommonApplicationService;
using CalroVex.MercuryCommonExecutionService;
using CalroVex.MercuryCommonTestService;
using CalroVex.MercuryCommonTestService.Enums;
using CalroVex.MercuryCommonTestService.Model;
using CalroVex.MercuryCommonTestService.Model.Enums;
using CalroVex.MercuryCommonViewModels.ViewModel;
using CalroVex.PublicInterfaces.Guardian;
using Prism.Services.Dialogs;
using Xunit;

namespace Tests
{
    public class SegmentEditingTests : HostTest
    {
        private ITestService Service => Resolve<ITestService>();

        /// <summary>
        /// Builds a test with the given status and one segment per type, each one minute long with
        /// value 50, and adds it to the service so the view models can find it.
        /// </summary>
        private Test AddTest(MercuryTestStatus status, params SegmentType[] segments)
        {
            var test = new Test { Status = status };
            foreach (var type in segments)
            {
                test.Procedure.Segments.Add(new Segment(type, TimeSpan.FromMinutes(1), 50));
            }

            Service.Tests.Add(test);
            return test;
        }

        /// <summary>
        /// Segment types in procedure order, for comparing whole sequences at once.
        /// </summary>
        private static SegmentType[] Types(Test test) => test.Procedure.Segments.Select(s => s.Type).ToArray();

        [Fact]
        public void EditAppliesOnlyOnceTheProcedureIsValid()
        {
            var test = AddTest(MercuryTestStatus.Design, SegmentType.Ramp);
            Service.Current = test;
            var id = test.ProcedureId;
            // The same command enters editing on its first execute and tries to apply on later
            // ones.
            var edit = Resolve<ICustomViewModel>().EditCommand;
            edit.Execute(null);
            Assert.True(Service.IsEditingSegments);
            var segment = (Segment)test.Procedure.Segments[0];

            // A negative duration makes the procedure invalid, so apply must keep editing open and
            // leave ProcedureId unchanged.
            segment.Duration = TimeSpan.FromMinutes(-1);
            edit.Execute(null);
            Assert.True(Service.IsEditingSegments);
            Assert.Equal(id, test.ProcedureId);

            // With a valid duration again, apply closes the edit and the ProcedureId changes.
            segment.Duration = TimeSpan.FromMinutes(1);
            edit.Execute(null);
            Assert.False(Service.IsEditingSegments);
            Assert.NotEqual(id, test.ProcedureId);
        }

        [Fact]
        public void RunningSegmentsAreEditedCancelledAppliedAndSkipped()
        {
            var vm = Resolve<IRunningMethodCustomViewModel>();
            var test = AddTest(MercuryTestStatus.Running, SegmentType.Ramp, SegmentType.Isothermal);
            var execution = (ExecutionService)Resolve<IExecutionService>();
            // Starting the test makes the view model report a running procedure that may be
            // edited.
            execution.Start(test);
            Assert.True(vm.IsRunning && vm.AllowEdit);
            Assert.True(vm.EditCommand.CanExecute(null));

            // Skip moves execution from the first segment to the second.
            vm.SkipCommand.Execute(null);
            Assert.Same(test.Procedure.Segments[1], execution.CurrentSegment);
            // ShowProcedure switches the application's view context to "Experiments";
            // PopupSegments opens the segment selection dialog, whose title is checked through its
            // view model.
            vm.ShowProcedureCommand.Execute(null);
            Assert.Equal("Experiments", ((ApplicationService)Resolve<IApplicationService>()).ViewContext);
            vm.PopupSegmentsCommand.Execute(null);
            Assert.Equal("Select segments", ((IDialogAware)Resolve<IRunningMethodSegmentSelectionViewModel>()).Title);

            // Enter editing, add a segment to the running collection, then cancel: the procedure
            // must keep its two segments.
            vm.EditCommand.Execute(null);
            Service.RunningSegmentCollection.Add(new Segment(SegmentType.Ramp));
            vm.CancelCommand.Execute(null);
            Assert.False(Service.IsEditingRunningSegments);
            Assert.Equal(2, test.Procedure.Segments.Count);

            // The second round applies the added segment, giving three segments and a new
            // ProcedureId.
            var id = test.ProcedureId;
            vm.EditCommand.Execute(null);
            Service.RunningSegmentCollection.Add(new Segment(SegmentType.Ramp));
            vm.EditCommand.Execute(null);
            Assert.False(Service.IsEditingRunningSegments);
            Assert.Equal(3, test.Procedure.Segments.Count);
            Assert.NotEqual(id, test.ProcedureId);

            // Apply with a segment that has errors keeps the edit open and applies nothing.
            vm.EditCommand.Execute(null);
            // Taken after editing starts again, so the check below compares against the procedure
            // applied in the previous round.
            id = test.ProcedureId;
            ((Segment)test.Procedure.Segments[2]).Value = double.NaN;
            // Segment 2 now has a NaN value, so this apply must fail and leave editing open.
            vm.EditCommand.Execute(null);
            Assert.True(Service.IsEditingRunningSegments);
            Assert.Equal(id, test.ProcedureId);
        }

        [Fact]
        public void RunningEditNeedsValidSegmentsTheRightAndARunningProcedure()
        {
            var vm = Resolve<IRunningMethodCustomViewModel>();
            // Before any test is started the view model reports no running procedure.
            Assert.False(vm.IsRunning);
            var test = AddTest(MercuryTestStatus.Running, SegmentType.Ramp);
            var execution = (ExecutionService)Resolve<IExecutionService>();
            execution.Start(test);
            var segment = (Segment)test.Procedure.Segments[0];
            var user = ((ApplicationService)Resolve<IApplicationService>()).Guardian.CurrentUser;

            // A NaN value disables edit; a valid value alone is not enough while the
            // modify-running-method setting is off for the current user.
            segment.Value = double.NaN;
            Assert.False(vm.EditCommand.CanExecute(null));
            segment.Value = 50;
            user.SetEnabled(SettingConstants.ModifyRunningMethodSettingGuid, false);
            Assert.False(vm.EditCommand.CanExecute(null));
            user.SetEnabled(SettingConstants.ModifyRunningMethodSettingGuid, true);
            Assert.True(vm.EditCommand.CanExecute(null));

            // Once the run status is Complete, edit is off even with valid segments and the right
            // enabled.
            execution.ProcedureRunStatus = MercuryProcedureRunStatus.Complete;
            Assert.False(vm.AllowEdit);
            Assert.False(vm.EditCommand.CanExecute(null));
        }

        [Fact]
        public void AddSegmentGoesToTheRunningProcedureOnlyWhileItIsEdited()
        {
            // The design test is current; the running test added next is not.
            var design = AddTest(MercuryTestStatus.Design, SegmentType.Ramp, SegmentType.End);
            Service.Current = design;
            var running = AddTest(MercuryTestStatus.Running, SegmentType.Ramp);
            var vm = Resolve<IMethodViewModel>();

            // Outside a running edit the new segment goes into the current design test, placed
            // before its End segment.
            vm.AddSegment(new Segment(SegmentType.Isothermal));
            Assert.Equal(new[] { SegmentType.Ramp, SegmentType.Isothermal, SegmentType.End }, Types(design));

            // During a running edit the segment goes to the running test, not the current one:
            // Equilibrate follows Ramp and the design test keeps its three segments.
            Service.BeginEdit(SegmentCollection.Running);
            vm.AddSegment(new Segment(SegmentType.Equilibrate));
            Assert.Equal(new[] { SegmentType.Ramp, SegmentType.Equilibrate }, Types(running));
            Assert.Equal(3, design.Procedure.Segments.Count);

            // Outside a running edit the segment goes to the collection the caller chose.
            Service.ApplyEdit(SegmentCollection.Running);
            // With the edit applied, DefaultCollection decides the target, so the running test
            // grows from two to three segments.
            vm.DefaultCollection = SegmentCollection.Running;
            vm.AddSegment(new Segment(SegmentType.Isothermal));
            Assert.Equal(3, running.Procedure.Segments.Count);
        }

        [Fact]
        public void SegmentChoicesLeaveOutEndAndAreAddedOnlyWhileEditing()
        {
            Service.Current = AddTest(MercuryTestStatus.Design);
            Resolve<IDialogService>().ShowDialog("RunningMethodSegmentSelectionDialog", new DialogParameters("title=Segments"), r => { });
            var vm = Resolve<IRunningMethodSegmentSelectionViewModel>();
            // With only a design test in the service, the choices include End.
            vm.UpdateCollectionToTestService();
            Assert.Contains(vm.Collection, s => s.Type == SegmentType.End);

            var running = AddTest(MercuryTestStatus.Running, SegmentType.Ramp, SegmentType.End);
            // Once a running test exists, a refresh drops End and leaves five choices.
            vm.UpdateCollectionToTestService();
            Assert.DoesNotContain(vm.Collection, s => s.Type == SegmentType.End);
            Assert.Equal(5, vm.Collection.Count);

            // The cortex node's run status gates additions: while Running the count stays at two;
            // in Editing the Isothermal segment is accepted and placed before End.
            var cortex = ((MercuryInstrument)Resolve<IMercuryInstrument>()).CortexNode;
            cortex.ProcedureRunStatus = MercuryProcedureRunStatus.Running;
            vm.AddSegment(new Segment(SegmentType.Isothermal));
            Assert.Equal(2, running.Procedure.Segments.Count);
            cortex.ProcedureRunStatus = MercuryProcedureRunStatus.Editing;
            vm.AddSegment(new Segment(SegmentType.Isothermal));
            Assert.Equal(new[] { SegmentType.Ramp, SegmentType.Isothermal, SegmentType.End }, Types(running));
        }
    }
}
