/*
 * Tests three WinForms controls directly, without the host: FancyProgressBar rendered to a bitmap,
 * the Infragistics gauge parts inside BalanceControl read after state and weight changes, and
 * PanState's image, selection and change event. Weight reaches the balance display through the
 * control's timer, so those checks use PumpUntil to run the message loop until the display catches
 * up.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CalroVex.MercuryCommonViewModels.WinFormControlsFromDiscovery;
using Infragistics.UltraGauge.Resources;
using Infragistics.Win.UltraWinGauge;
using Xunit;

namespace Tests
{
    public class WinFormsControlTests
    {
        [Fact]
        public void ProgressBarDrawsTheDividerOnlyInsideTheBarAndNotWhenDone()
        {
            using (var bar = new FancyProgressBar { Size = new Size(150, 50) })
            {
                // The checked pixels sit where value/100 of the 150-pixel width falls: 50 gives x
                // 75, where the LightGreen divider shows; at 100 it is gone, and near the edges, 5
                // gives x 7 and 95 gives x 142, it is not drawn.
                Assert.Equal(Color.LightGreen.ToArgb(), Paint(bar, 50).GetPixel(75, 25).ToArgb());
                Assert.NotEqual(Color.LightGreen.ToArgb(), Paint(bar, 100).GetPixel(75, 25).ToArgb());
                Assert.NotEqual(Color.LightGreen.ToArgb(), Paint(bar, 5).GetPixel(7, 25).ToArgb());
                Assert.NotEqual(Color.LightGreen.ToArgb(), Paint(bar, 95).GetPixel(142, 25).ToArgb());
            }
        }

        [Fact]
        public void BalanceControlShowsTheWeightAndColoursTheNeedleByState()
        {
            using (var balance = new BalanceControl())
            {
                // The needle scale is gauge 0, the digital readout is gauge 1 and the state text
                // is annotation 2.
                var gauge = balance.Controls.OfType<UltraGauge>().Single();
                var digits = (SegmentedDigitalGauge)gauge.Gauges[1];
                var needle = ((LinearGauge)gauge.Gauges[0]).Scales[0].Markers[0];
                var needleFill = (SimpleGradientBrushElement)needle.BrushElement;
                var stateText = gauge.Annotations[2].Label;

                // Each state sets its own text and needle start colour.
                balance.BalanceState = BalanceControl.BalanceStates.Steady;
                Assert.Equal("Balance is steady", stateText.FormatString);
                Assert.Equal(Color.Green, needleFill.StartColor);
                balance.BalanceState = BalanceControl.BalanceStates.Overrange;
                Assert.Equal("Balance is over range", stateText.FormatString);
                Assert.Equal(Color.Red, needleFill.StartColor);
                balance.BalanceState = BalanceControl.BalanceStates.Stabilizing;
                Assert.Equal(Color.FromArgb(185, 217, 231), needleFill.StartColor);

                // The display follows the weight on the control's timer.
                balance.Weight = 12.345678;
                // 12.345678 is shown rounded to four decimals, 12.3457.
                Assert.True(PumpUntil(() => digits.Text == "12.3457"));
                // An infinite weight drives the state to Underrange, with red fill and the needle
                // at "-5.00".
                balance.Weight = double.PositiveInfinity;
                Assert.True(PumpUntil(() => balance.BalanceState == BalanceControl.BalanceStates.Underrange));
                Assert.Equal("Balance is under range", stateText.FormatString);
                Assert.Equal("-5.00", needle.Value);
                Assert.Equal(Color.Red, needleFill.StartColor);
            }
        }

        [Fact]
        public void PanStateImageFollowsItsPriorityAndCheckStateSelects()
        {
            var pan = new PanState();
            int changes = 0;
            pan.PanStateChanged += (s, e) => changes++;
            Assert.Null(pan.StateImage);

            // Setting the same action state twice raises PanStateChanged only once.
            pan.ActionState = PanState.Actionstate.Tared;
            pan.ActionState = PanState.Actionstate.Tared;
            Assert.Equal("pantared", pan.StateImage.Tag);
            Assert.Equal(1, changes);

            // Indeterminate is stored as Checked and marks the pan selected; a selected tared pan
            // shows "pandull", and Running then shows "pan", for three changes in all.
            pan.CheckState = CheckState.Indeterminate;
            Assert.Equal(PanState.Selectedstate.Selected, pan.SelectedState);
            Assert.Equal(CheckState.Checked, pan.CheckState);
            Assert.Equal("pandull", pan.StateImage.Tag);
            pan.ActionState = PanState.Actionstate.Running;
            Assert.Equal("pan", pan.StateImage.Tag);
            Assert.Equal(3, changes);

            // The dirty image stays after the pan is unchecked.
            pan.ActionState = PanState.Actionstate.Dirty;
            pan.CheckState = CheckState.Unchecked;
            Assert.Equal("pandirty", pan.StateImage.Tag);
        }

        /// <summary>
        /// Renders the whole control into a new bitmap of its own 150×50 size, so pixel coordinates
        /// match the bar.
        /// </summary>
        private static Bitmap Paint(FancyProgressBar bar, int value)
        {
            bar.Value = value;
            var bitmap = new Bitmap(150, 50);
            bar.DrawToBitmap(bitmap, new Rectangle(0, 0, 150, 50));
            return bitmap;
        }

        /// <summary>
        /// Polls for up to five seconds, calling DoEvents so the control's timer ticks run on this
        /// thread and sleeping 20 ms between polls; the final check lets a success right at the
        /// deadline count.
        /// </summary>
        private static bool PumpUntil(Func<bool> condition)
        {
            var end = DateTime.UtcNow.AddSeconds(5);
            while (!condition() && DateTime.UtcNow < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            return condition();
        }
    }
}
