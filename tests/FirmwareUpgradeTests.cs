/*
 * Tests the firmware upgrade dialog through the host application service and the instrument. The
 * constructor adds an offline furnace node and writes a three-entry manifest into the test folder,
 * with a one-byte image file that all entries name. Open sets the cortex version, loads the
 * manifest together with the installed versions, shows the dialog and counts each close in
 * _closed. After starting an install, the tests wait for IsUpgrading to clear before they check
 * item statuses.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CalroVex.InstrumentMercury;
using CalroVex.InstrumentMercury.Nodes;
using CalroVex.InstrumentSupport;
using CalroVex.MercuryCommonApplicationService;
using CalroVex.MercuryCommonViewModels.ViewModel;
using CalroVex.SystemWindowsForms;
using Prism.Services.Dialogs;
using Xunit;

namespace Tests
{
    public class FirmwareUpgradeTests : HostTest
    {
        /// <summary>
        /// The furnace starts offline so that the first install fails on it and the retry path can
        /// be tested.
        /// </summary>
        private readonly MercuryNode _furnace = new MercuryNode(MercuryNodeRole.Furnace, "2.0") { IsOnline = false };
        private int _closed;

        private MercuryInstrument Instrument => (MercuryInstrument)Resolve<IMercuryInstrument>();
        private ApplicationService Application => (ApplicationService)Resolve<IApplicationService>();

        public FirmwareUpgradeTests()
        {
            Instrument.Nodes.Add(_furnace);
            // Each manifest version is one step above the version Open reports as installed (1.0,
            // 2.0, 4.0), so all three items are upgrades.
            File.WriteAllLines(Path.Combine(Folder, FirmwareManifest.FileName), new[] { "node Cortex 1.1 a.bin", "node Furnace 2.1 a.bin", "other driver 5.0 a.bin" });
            File.WriteAllBytes(Path.Combine(Folder, "a.bin"), new byte[] { 1 });
        }

        [Fact]
        public void UpgradeInstallsTheItemsInTurnAndRetriesAfterAFailure()
        {
            var dialog = Open();
            Assert.True(Application.Upgrading);
            // The manifest's lowercase "driver" entry is listed as "Driver".
            Assert.Equal(new[] { "Cortex", "Furnace", "Driver" }, dialog.UpgradeItems.Select(i => i.LocalizedName));

            dialog.BeginUpgradeCommand.Execute(null);
            WaitFor(() => !Instrument.IsUpgrading);
            Assert.True(dialog.HasErrors);
            // The furnace item fails as Offline, which turns the buttons into Retry and Close
            // application.
            Assert.Equal(MercuryNodeUpgradeStatus.Offline, dialog.UpgradeItems[1].Status);
            Assert.Equal("Retry", dialog.InstallButtonText);
            Assert.Equal("Close application", dialog.CloseButtonText);

            // Bringing the furnace online lets the retry finish with no errors.
            _furnace.IsOnline = true;
            dialog.BeginUpgradeCommand.Execute(null);
            WaitFor(() => !Instrument.IsUpgrading);
            Assert.Equal("Close", dialog.CloseButtonText);
            Assert.False(dialog.HasErrors);
            Assert.Equal(MercuryNodeUpgradeStatus.InstallComplete, dialog.UpgradeItems[1].Status);
            // The instrument reports its versions; an install leaves them as the host set them.
            Assert.Equal(new[] { "1.0", "2.0" }, Instrument.Nodes.Select(n => n.Version));
            dialog.CloseButtonPress.Execute(null);
            Assert.False(Application.Upgrading);
            Assert.Equal(1, _closed);
        }

        [Fact]
        public void UpgradeCancelsOrClosesByTheInstrumentState()
        {
            var dialog = Open();
            dialog.CloseButtonPress.Execute(null);
            // Closing without installing sets IgnoreUpdates.
            Assert.True(Application.IgnoreUpdates);

            // While the cortex is calibrating, the upgrade button is hidden. Protocol version 2
            // marks the dialog incompatible and requests an application close. Three opens and
            // three closes leave _closed at 3.
            Instrument.CortexNode.ProgressMode = new MercuryProgressMode(MercuryProgressModeEnum.Calibrating);
            Open().CloseButtonPress.Execute(null);
            Assert.False(dialog.ShowUpgradeButton);
            Instrument.CortexNode.ProgressMode = null;
            Instrument.InstrumentProtocolVersion = 2;
            Open().CloseButtonPress.Execute(null);
            Assert.True(dialog.Incompatible && Application.IsCloseRequested);
            Assert.Equal(3, _closed);
        }

        [Fact]
        public void ADowngradeInstallsNothingUnlessTheUserAgrees()
        {
            var answer = DialogResult.No;
            // The lambda reads the answer variable at call time, so changing answer later changes
            // the reply to the next prompt.
            Application.MessageBoxAnswer = (caption, text, buttons, icon) => answer;
            // A cortex at 1.2 is above the manifest's 1.1, so installing is a downgrade. Answering
            // No leaves the item Indeterminate and the button still reads Install.
            var dialog = Open("1.2");
            dialog.BeginUpgradeCommand.Execute(null);
            Assert.Equal(MercuryNodeUpgradeStatus.Indeterminate, dialog.UpgradeItems[0].Status);
            Assert.Equal("Install", dialog.InstallButtonText);

            answer = DialogResult.Yes;
            dialog.BeginUpgradeCommand.Execute(null);
            WaitFor(() => !Instrument.IsUpgrading);
            Assert.Equal(MercuryNodeUpgradeStatus.InstallComplete, dialog.UpgradeItems[0].Status);
        }

        /// <summary>
        /// Cortex defaults to 1.0, one version below the manifest.
        /// </summary>
        private IFirmwareUpgradeViewModel Open(string cortexVersion = "1.0")
        {
            Instrument.CortexNode.Version = cortexVersion;
            Application.SetFirmware(FirmwareManifest.Load(Folder), new Dictionary<string, string> { { "Cortex", cortexVersion }, { "Furnace", "2.0" }, { "driver", "4.0" } });
            Resolve<IDialogService>().ShowDialog("FirmwareUpgradeDialog", new DialogParameters("title=Firmware"), result => _closed++);
            return Resolve<IFirmwareUpgradeViewModel>();
        }
    }
}
