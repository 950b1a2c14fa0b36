/*
 * Tests the balance and blending gas panel view models against the instrument's GDM, blending GDM
 * and cortex node. Values set on the models appear in the panels' text and inputs, panel commands
 * write settings back, and command availability depends on the online state, the run status and
 * the progress mode. The panels handle model events on pool threads, so the tests either wait for
 * a condition or sleep before they assert.
 */
using System;
using System.Linq;
using System.Threading;
using CalroVex.InstrumentMercury.Nodes;
using CalroVex.InstrumentSupport;
using CalroVex.MercuryCommonViewModels.ViewModel.GDMControl;
using Xunit;

namespace Tests
{
    public class GasPanelTests : HostTest
    {
        private MercuryInstrument Instrument => (MercuryInstrument)Resolve<IMercuryInstrument>();
        private MercuryGdm Gdm => (MercuryGdm)Instrument.GDM;
        private MercuryBlendingGdm Blending => (MercuryBlendingGdm)Instrument.BlendingGdm;
        private MercuryCortexNode Cortex => Instrument.CortexNode;

        [Fact]
        public void BalancePanelShowsTheSelectedGasAndSetsTheSampleFlow()
        {
            // Gas 2 is set to Argon and gas 1 keeps Nitrogen, so the list reads Nitrogen and
            // Argon. Choosing Gas2 on the panel writes the model's input state.
            Gdm.Gas2Type = GasSourceType.Argon;
            Gdm.SampleFlowRateReading = 12.5f;
            var panel = Resolve<IBalanceGdmViewModel>();

            Assert.Equal(new[] { "Gas 1: Nitrogen", "Gas 2: Argon" }, panel.GdmList.Select(p => p.Value));
            panel.SelectedGas = MercurySampleGasInputState.Gas2;
            Assert.Equal(MercurySampleGasInputState.Gas2, Gdm.SampleGasInputState);
            Assert.Equal("Gas 2 Argon:", panel.GasLabel);
            // With the balance gas selected, the label becomes "Auxiliary gas:". The 12.5 reading
            // is shown with mL/min appended.
            Gdm.SampleGasInputState = MercurySampleGasInputState.BalanceGas;
            Assert.Equal("Auxiliary gas:", panel.GasLabel);
            Assert.Equal("12.5 mL/min", panel.GasFlow);

            // The flow input starts at 50. Setting "120" and running the command sends 120 to the
            // model.
            Assert.Equal(50, panel.GDMFlowControlInput.DoubleValue);
            panel.GDMFlowControlInput.Value = "120";
            panel.FlowrateSetCommand.Execute(null);
            Assert.Equal(120f, Gdm.SampleFlowRateSetting);

            // Once disposed, the panel no longer follows the model.
            var raised = 0;
            panel.PropertyChanged += (sender, args) => raised++;
            Gdm.Gas1Type = GasSourceType.Helium;
            // The Helium change raises three property changes; the test waits for all three before
            // it disposes the panel. After that, the Argon change must raise none, and the sleep
            // gives a late handler time to show up in the count.
            WaitFor(() => raised == 3);
            panel.Dispose();
            Gdm.Gas1Type = GasSourceType.Argon;
            LetEchoesRun();
            Assert.Equal(3, raised);
        }

        [Fact]
        public void BalanceFlowIsLimitedToFiveHundredAndItsSetNeedsAnIdleOnlineGdm()
        {
            var panel = Resolve<IBalanceGdmViewModel>();
            // The limit is inclusive: 500 is valid and 500.5 is not.
            panel.GDMFlowControlInput.Value = "500";
            Assert.True(panel.GDMFlowControlInput.IsValid);
            panel.GDMFlowControlInput.Value = "500.5";
            Assert.False(panel.GDMFlowControlInput.IsValid);

            Cortex.ProcedureRunStatus = MercuryProcedureRunStatus.Idle;
            Assert.True(panel.FlowrateSetCommand.CanExecute(null));
            Gdm.IsOnline = false;
            Assert.False(panel.FlowrateSetCommand.CanExecute(null));
            // With no run status reported, the command is available even though the GDM is still
            // offline.
            Cortex.ProcedureRunStatus = null;
            Assert.True(panel.FlowrateSetCommand.CanExecute(null));
            Gdm.IsOnline = true;
            Cortex.ProcedureRunStatus = MercuryProcedureRunStatus.Running;
            // An online GDM with a run in progress cannot take a new flow.
            Cortex.ProgressMode = new MercuryProgressMode(MercuryProgressModeEnum.RunInProgress);
            Assert.False(panel.FlowrateSetCommand.CanExecute(null));
        }

        [Fact]
        public void BlendingPanelSendsOnlyChannelPairsThatDoNotConflict()
        {
            Blending.IsOnline = true;
            var panel = Resolve<IBlendingGdmViewModel>();
            // The list shows four channels. The default B selection is channel C.
            Assert.Equal(new[] { "Gas 1: Nitrogen", "Gas 2: Helium", "Gas 3: Air", "Gas 4: Argon" }, panel.ChannelList.Select(p => p.Value));
            Assert.Equal(BlendingChannelSelectionEnum.GasC, panel.GasBSelection);

            // After the pool-thread echo settles, a valid A selection is sent as the primary gas.
            panel.GasASelection = BlendingChannelSelectionEnum.GasD;
            LetEchoesRun();
            Assert.True(panel.GasAisValid);
            Assert.Equal(BlendingChannelSelectionEnum.GasD, Blending.PrimaryGas);

            // The same channel in both slots: B is flagged and the model keeps gas 3.
            panel.GasBSelection = BlendingChannelSelectionEnum.GasD;
            Assert.False(panel.GasBisValid);
            Assert.Equal(BlendingChannelSelectionEnum.GasC, Blending.SecondaryGas);

            // Moving A away clears the conflict and sends the waiting B as well.
            panel.GasASelection = BlendingChannelSelectionEnum.GasB;
            LetEchoesRun();
            Assert.True(panel.GasAisValid && panel.GasBisValid);
            Assert.Equal(BlendingChannelSelectionEnum.GasB, Blending.PrimaryGas);
            Assert.Equal(BlendingChannelSelectionEnum.GasD, Blending.SecondaryGas);

            // Gases 1 and 2 may not be blended with each other.
            panel.GasBSelection = BlendingChannelSelectionEnum.GasA;
            Assert.False(panel.GasBisValid);
            Assert.Equal(BlendingChannelSelectionEnum.GasD, Blending.SecondaryGas);
            panel.GasASelection = BlendingChannelSelectionEnum.GasA;
            Assert.False(panel.GasAisValid);
            Assert.Equal(BlendingChannelSelectionEnum.GasB, Blending.PrimaryGas);
        }

        [Fact]
        public void BlendingTotalFlowAndPercentBAreSentWhileTheModuleIsOnlineAndIdle()
        {
            var panel = Resolve<IBlendingGdmViewModel>();
            // Both commands stay unavailable while the blending module is offline.
            Assert.False(panel.FlowrateSetCommand.CanExecute(null));
            Assert.False(panel.PercentSetCommand.CanExecute(null));
            Blending.IsOnline = true;
            Assert.True(panel.FlowrateSetCommand.CanExecute(null));
            Assert.True(panel.PercentSetCommand.CanExecute(null));

            panel.GDMFlowControlInput.Value = "200";
            panel.FlowrateSetCommand.Execute(null);
            Assert.Equal(200f, Blending.TotalFlowRate);
            // Percent B above 100 is invalid. Setting B to 30 sends 100 − 30 = 70 as the primary
            // percent.
            panel.GDMPercentBControlInput.Value = "100.5";
            Assert.False(panel.GDMPercentBControlInput.IsValid);
            panel.GDMPercentBControlInput.Value = "30";
            panel.PercentSetCommand.Execute(null);
            Assert.Equal(70f, Blending.PrimaryGasPercent);

            // A calibrating progress mode disables the percent command.
            Cortex.ProgressMode = new MercuryProgressMode(MercuryProgressModeEnum.Calibrating);
            Assert.False(panel.PercentSetCommand.CanExecute(null));
        }

        [Fact]
        public void BlendingPanelEchoesModelChanges()
        {
            Blending.IsOnline = true;
            var panel = Resolve<IBlendingGdmViewModel>();

            // The panel shows percent B, so a primary of 80 appears as 20. The test waits because
            // the echoes arrive on pool threads.
            Blending.TotalFlowRate = 120;
            Blending.PrimaryGasPercent = 80;
            Blending.PrimaryGas = BlendingChannelSelectionEnum.GasB;

            WaitFor(() => panel.GDMFlowControlInput.Value == "120");
            WaitFor(() => panel.GDMPercentBControlInput.Value == "20");
            WaitFor(() => panel.GasASelection == BlendingChannelSelectionEnum.GasB);
        }

        // The panels handle model events on pool threads.
        // The panel echoes each model change back into its selections on a pool thread; a late
        // echo would otherwise undo the next selection.
        private static void LetEchoesRun() => Thread.Sleep(200);
    }
}
