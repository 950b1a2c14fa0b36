/*
 * Tracks the state of one pan in a WinForms tray: an action state (tare, punch and preweigh
 * progress, error, running, dirty), a selection state, a rectangle and a tray number. ActionState
 * and SelectedState raise PanStateChanged only when their value actually changes. CheckState maps
 * the selection onto checkbox states, and StateImage picks an icon from the resources by a fixed
 * priority. TrayCheckChangedArgs carries a PanState to event handlers.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using CalroVex.ThermalResources.Properties;

namespace CalroVex.MercuryCommonViewModels.WinFormControlsFromDiscovery
{
    public class PanState
    {
        /// <summary>
        /// Plain auto-property; changing it raises no PanStateChanged.
        /// </summary>
        public RectangleF rectArea { get; set; }

        public enum Actionstate
        {
            UnTared, Tared, UnPunched, Preweighed, UnPreweighed, Punched, Error, Running, Dirty
        }

        /// <summary>
        /// Raised with this as sender and null EventArgs, so handlers must not read the args.
        /// </summary>
        public event EventHandler PanStateChanged;

        private Actionstate tareState;
        public Actionstate ActionState
        {
            get { return tareState; }
            set 
            {
                // The equality guard keeps repeated assignments of the same state from raising
                // PanStateChanged again.
                if (tareState != value)
                {
                    tareState = value;
                    if (PanStateChanged != null) PanStateChanged(this, null); 
                }
            }
        }

        public enum Selectedstate
        {
            UnSelected, Selected
        }
        private Selectedstate selectedState;
        public Selectedstate SelectedState
        {
            get { return selectedState; }
            set 
            {
                if (selectedState != value)
                {
                    selectedState = value; 
                    if (PanStateChanged != null) PanStateChanged(this, null); 
                }
            }
        }

        public CheckState CheckState
        {
            get
            {
                // Only Selected reads as Checked; Indeterminate is never returned.
                var result = CheckState.Unchecked;

                if (SelectedState == Selectedstate.Selected)
                {
                    result = CheckState.Checked;
                }
                return result;
            }
            set
            {
                // Checked and Indeterminate both map to Selected, and only Unchecked clears the
                // selection. For example, setting Indeterminate selects the pan, and reading the
                // property back then gives Checked.
                Selectedstate newState = Selectedstate.Selected;
                if(value == CheckState.Unchecked)
                    newState = Selectedstate.UnSelected;

                if (SelectedState != newState)
                    SelectedState = newState;
            }
        }



        public Image StateImage
        {
            get
            {
                Image resultImage = null;
                
                // Order sets priority: Running beats selection, and selection beats Dirty, Error,
                // Tared, Punched and Preweighed. A selected running pan shows pan, while a
                // selected tared pan shows pandull. An unselected pan in UnTared, UnPunched or
                // UnPreweighed gets null, so callers must handle no image.
                if (ActionState == Actionstate.Running)
                    resultImage = Resources.pan;
                else if (SelectedState == Selectedstate.Selected )
                    resultImage = Resources.pandull;
                else if (ActionState == Actionstate.Dirty)
                    resultImage = Resources.pandirty;
                else if (ActionState == Actionstate.Error)
                    resultImage = Resources.panerror;
                else if (ActionState == Actionstate.Tared)
                    resultImage = Resources.pantared;
                else if (ActionState == Actionstate.Punched)
                    resultImage = Resources.panpunched;
                else if (ActionState == Actionstate.Preweighed)
                    resultImage = Resources.panpreweighed;

                return resultImage;
            }
        }

        private int _trayNumber = 0;
        /// <summary>
        /// Unlike the state properties, changing the tray number raises no PanStateChanged.
        /// </summary>
        public int TrayNumber { get => _trayNumber; set => _trayNumber = value; }
    }

    public class TrayCheckChangedArgs:EventArgs
    {
        /// <summary>
        /// Public field that starts null until the code raising the event sets it.
        /// </summary>
        public PanState Item = null;
    }
}
