using System.Drawing;
using System.Windows.Forms;
using CalroVex.ThermalResources.Properties;

namespace CalroVex.MercuryCommonViewModels.WinFormControlsFromDiscovery
{
    /// <summary>
    /// Progress bar drawn from two 150 by 50 pictures: the complete picture, overlaid by the
    /// no-progress picture from the current position to the right.
    /// </summary>
    public class FancyProgressBar : ProgressBar
    {
        #region Member variables

        Pen progressPen = null;
        Bitmap bmpNoProgress = Resources.NoProgress;
        Bitmap bmpComplete = Resources.progresscomplete;
        Bitmap bmpDoubleBuffer = (Bitmap)Resources.NoProgress.Clone();

        #endregion

        #region Constructors

        public FancyProgressBar()
        {
            SetStyle(ControlStyles.UserPaint, true);
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Left empty so the background is not erased before OnPaint, which covers the whole area
        /// itself.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
        }
        
        protected override void OnPaint(PaintEventArgs e)
        {
            if (progressPen == null)
            {
                progressPen = new Pen(new SolidBrush(Color.LightGreen), 2f);
            }
            
            // Prep our working canvas
            Graphics g = Graphics.FromImage(bmpDoubleBuffer);
            g.FillRectangle(SystemBrushes.Window, new Rectangle(0, 0, bmpDoubleBuffer.Width, bmpDoubleBuffer.Height));
            g.DrawImage(bmpComplete, new Rectangle(0, 0, 150, 50));

            // Only paint the progress line if we're not done
            if (Value != Maximum)
            {
                // Figure out the horizontal position of the progress
                int progressPosition = (Value - Minimum)*150/(Maximum - Minimum);

                // Paint the part that is not yet done
                g.DrawImage(bmpNoProgress, new Rectangle(progressPosition, 0, 150, 50), new Rectangle(progressPosition, 0, 150, 50), GraphicsUnit.Pixel);

                // The divider is skipped within 10 pixels of either edge.
                if (progressPosition > 10 && progressPosition < bmpDoubleBuffer.Width - 10)
                {
                    // Paint the progress dividing line
                    g.DrawLine(progressPen, new Point(progressPosition, 17), new Point(progressPosition, 32));
                }
            }

            // Let go of the canvas
            g.Dispose();

            // Paint the final image
            e.Graphics.DrawImage(bmpDoubleBuffer, new Rectangle(0, 0, 150, 50));
        }

        #endregion
    }
}
