/*
 * Drives the sequence reset dialog, the token selection dialog and the file manager toolbar
 * against the test service's queue. Dialogs are opened through the dialog service with a callback
 * that counts closes in _closed; their view models are then resolved from the container and their
 * commands executed. Checks read the service's Tests list and Current test and the commands'
 * CanExecute results. Setting the service's FilterType changes which tests the reset and delete
 * options act on in these tests.
 */
using System.Collections.Generic;
using System.Linq;
using CalroVex.InstrumentSupport;
using CalroVex.MercuryCommonApplicationService;
using CalroVex.MercuryCommonTestService;
using CalroVex.MercuryCommonTestService.Model;
using CalroVex.MercuryCommonTestService.Model.Enums;
using CalroVex.MercuryCommonViewModels.ViewModel;
using CalroVex.PublicInterfaces.Guardian;
using Prism.Services.Dialogs;
using Xunit;

namespace Tests
{
    public class SequenceDialogTests : HostTest
    {
        /// <summary>
        /// Counts close callbacks over every dialog opened in one test.
        /// </summary>
        private int _closed;

        private ITestService Service => Resolve<ITestService>();

        private Test AddTest(MercuryTestStatus status, bool selected = false)
        {
            var test = new Test { Status = status, IsSelected = selected };
            Service.Tests.Add(test);
            return test;
        }

        /// <summary>
        /// Opens the reset dialog first, then resolves the view model the tests expect it to show.
        /// </summary>
        private ISequenceResetViewModel OpenReset()
        {
            Resolve<IDialogService>().ShowDialog("SequenceResetDialog", new DialogParameters("title=Reset"), r => _closed++);
            return Resolve<ISequenceResetViewModel>();
        }

        /// <summary>
        /// Opens a fresh reset dialog, picks Create with the given sub-option (Insert, Append or
        /// Clear), sets the count and confirms.
        /// </summary>
        private void Create(string how, uint count)
        {
            var vm = OpenReset();
            vm.MainSelctionCommand.Execute("Create");
            vm.SubSelctionCommand.Execute(how);
            vm.NumberToCreate = count;
            vm.OkCommand.Execute(null);
        }

        [Fact]
        public void OkDeletesAllAfterThePreselectionAndClosesTheDialog()
        {
            AddTest(MercuryTestStatus.Design);
            AddTest(MercuryTestStatus.Design);
            var vm = OpenReset();

            // With tests in the queue and no current test, Delete all is preselected and the
            // sub-options are off; OK then empties the list and closes once.
            Assert.True(vm.DeleteAllChecked);
            Assert.False(vm.EnableSubCommands);
            vm.OkCommand.Execute(null);

            Assert.Empty(Service.Tests);
            Assert.Equal(1, _closed);
        }

        [Fact]
        public void DeleteAllButSelectedOrScheduledKeepsThoseTests()
        {
            AddTest(MercuryTestStatus.Design);
            var selected = AddTest(MercuryTestStatus.Design, true);
            var vm = OpenReset();
            // Only the test marked IsSelected survives.
            vm.MainSelctionCommand.Execute("DeleteAllExceptSelected");
            vm.OkCommand.Execute(null);
            Assert.Equal(new ITest[] { selected }, Service.Tests);

            // Under the Running filter the Ready test is removed and the Queued one is kept, along
            // with the selected test from before.
            Service.FilterType = FilterType.Running;
            AddTest(MercuryTestStatus.Ready);
            var queued = AddTest(MercuryTestStatus.Queued);
            vm = OpenReset();
            vm.MainSelctionCommand.Execute("DeleteAllExceptScheduled");
            vm.OkCommand.Execute(null);
            Assert.Equal(new ITest[] { selected, queued }, Service.Tests);
        }

        [Fact]
        public void CreateInsertsAppendsOrClearsTheNumberChosen()
        {
            var first = AddTest(MercuryTestStatus.Design);
            var second = AddTest(MercuryTestStatus.Design);
            Service.Current = second;

            // Insert puts two new tests before the current one: second moves from index 1 to 3 and
            // first stays at 0.
            Create("Insert", 2);
            Assert.Equal(4, Service.Tests.Count);
            Assert.Same(first, Service.Tests[0]);
            Assert.Same(second, Service.Tests[3]);

            // Append adds at the end, so second stays at index 3 in a list of five.
            Create("Append", 1);
            Assert.Same(second, Service.Tests[3]);

            // Clear replaces the whole list with three new tests.
            Create("Clear", 3);
            Assert.Equal(3, Service.Tests.Count);
            Assert.DoesNotContain(second, Service.Tests);
        }

        [Fact]
        public void OkNeedsACountToCreateAndInsertNeedsACurrentTestThatIsNotRunning()
        {
            // With an empty queue Create is preselected, OK stays off until a count is set, and
            // Insert is off without a current test.
            var vm = OpenReset();
            Assert.True(vm.CreateChecked);
            Assert.False(vm.EnableOk);
            Assert.False(vm.SubSelctionCommand.CanExecute("Insert"));
            vm.NumberToCreate = 2;
            Assert.True(vm.EnableOk);
            // Cancel closes the dialog without creating anything.
            vm.CancelCommand.Execute(null);
            Assert.Equal(1, _closed);
            Assert.Empty(Service.Tests);

            // A running current test turns DeleteAllExceptSelected and Insert off even though a
            // selected test exists; Create with no count keeps OK off, while DeleteAll turns it
            // on.
            Service.Current = AddTest(MercuryTestStatus.Running);
            AddTest(MercuryTestStatus.Design, true);
            vm = OpenReset();
            Assert.True(vm.DeleteAllChecked);
            Assert.False(vm.MainSelctionCommand.CanExecute("DeleteAllExceptSelected"));
            Assert.False(vm.SubSelctionCommand.CanExecute("Insert"));
            vm.MainSelctionCommand.Execute("Create");
            Assert.False(vm.EnableOk);
            vm.MainSelctionCommand.Execute("DeleteAll");
            Assert.True(vm.EnableOk);
        }

        [Fact]
        public void InsertAppendsTheChosenTokensToTheCurrentTestAndCloseCloses()
        {
            ((MercuryInstrument)Resolve<IMercuryInstrument>()).GetInstrumentType = MercuryInstrumentTypes.TGADSC;
            ((ApplicationService)Resolve<IApplicationService>()).UserLevel = UserLevel.ServiceEngineer;
            // Starting tokens; the insert below appends each chosen name as an upper-case tag
            // without spaces, so "Sample Name" becomes <SAMPLENAME>.
            var test = new Test { Tokens = "<RUNDATE>" };
            Service.Tests.Add(test);
            Service.Current = test;
            var dialogs = Resolve<IDialogService>();

            dialogs.ShowDialog("TokenSelectionDialog", new DialogParameters("title=Tokens"), r => _closed++);
            var vm = Resolve<ITokensViewModel>();
            // At service-engineer level with the TGADSC type the offered list ends with the cell
            // serial token.
            Assert.Equal("Cell Serial Number 1", vm.Tokens.Last());
            vm.InsertCommand.Execute(new List<object> { "Sample Name", "Cell Serial Number 1" });
            Assert.Equal("<RUNDATE><SAMPLENAME><CELLSERIALNUMBER1>", test.Tokens);
            // Insert also closes the dialog.
            Assert.Equal(1, _closed);

            dialogs.ShowDialog("TokenSelectionDialog", new DialogParameters("title=Tokens"), r => _closed++);
            ((TokensViewModel)vm).CloseCommand.Execute(null);
            Assert.Equal(2, _closed);
        }

        [Fact]
        public void CellSerialTokenIsNotOfferedAboveTheServiceEngineerLevel()
        {
            ((MercuryInstrument)Resolve<IMercuryInstrument>()).GetInstrumentType = MercuryInstrumentTypes.TGADSC;
            ((ApplicationService)Resolve<IApplicationService>()).UserLevel = UserLevel.Advanced;

            // At Advanced level eleven tokens are offered and the cell serial one is not among
            // them.
            var tokens = Resolve<ITokensViewModel>().Tokens;
            Assert.Equal(11, tokens.Count);
            Assert.DoesNotContain("Cell Serial Number 1", tokens);
        }

        [Fact]
        public void ResetIsEnabledForANonEmptyDesignOrRunningQueueAndOpensTheResetDialog()
        {
            // The toolbar is transient, so one instance is kept for all the checks.
            var toolbar = Resolve<IFileManagerToolbarViewModel>();
            var requeried = 0;
            toolbar.ResetCommand.CanExecuteChanged += (s, e) => requeried++;
            Assert.False(toolbar.ResetCommand.CanExecute(null));

            // Adding a Ready test raises CanExecuteChanged, but reset stays off under the starting
            // filter until the filter becomes Running.
            AddTest(MercuryTestStatus.Ready);
            Assert.True(requeried > 0);
            Assert.False(toolbar.ResetCommand.CanExecute(null));
            Service.FilterType = FilterType.Running;
            Assert.True(toolbar.ResetCommand.CanExecute(null));
            toolbar.ResetCommand.Execute(null);
            Assert.Equal("Reset sequence options", ((IDialogAware)Resolve<ISequenceResetViewModel>()).Title);

            AddTest(MercuryTestStatus.Incomplete);
            // Under the Incomplete filter reset is off even though an incomplete test exists.
            Service.FilterType = FilterType.Incomplete;
            Assert.False(toolbar.ResetCommand.CanExecute(null));

            Assert.True(toolbar.SaveSequenceCommand.CanExecute(null));
            var saveRequeried = 0;
            toolbar.SaveSequenceCommand.CanExecuteChanged += (s, e) => saveRequeried++;
            ((ApplicationService)Resolve<IApplicationService>()).Guardian.CurrentUser.SetEnabled(SettingConstants.Modify_SaveProceduresSettingGuid, false);
            Assert.False(toolbar.SaveSequenceCommand.CanExecute(null));
            Assert.Equal(1, saveRequeried);
        }
    }
}
