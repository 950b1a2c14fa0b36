/*
 * Declares a gas delivery view model for one balance gas channel over a Mercury instrument model.
 * A validatable flow input goes with a command to apply it, and flow, gas and unit strings are
 * shown.
 */
namespace CalroVex.MercuryCommonViewModels.ViewModel.GDMControl
{
    #region Client Services
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Input;
    using CalroVex.InstrumentSupport;
    using CalroVex.PrismUtility;
    using CalroVex.ThermalCommon;
    using CalroVex.TAResourcesXAML;
    using CalroVex.TAResourcesXAML.SupportClasses.Validators;
    #endregion

    public interface IBalanceGdmViewModel : IViewModel<IMercuryInstrument>, INotifyPropertyChanged, IDisposable
    {
        ICommand FlowrateSetCommand { get; }

        MercurySampleGasInputState SelectedGas { get; set; }

        /// <summary>
        /// Each pair keys a gas input state to a string, using the same type that SelectedGas
        /// accepts.
        /// </summary>
        List<KeyValuePair<MercurySampleGasInputState, string>> GdmList { get; }
        string BalanceFlow{ get; }
        /// <summary>
        /// Kept next to FlowrateSetCommand, which applies a flow rate.
        /// </summary>
        IValidatableProperty GDMFlowControlInput { get; }
        string FlowUnits { get;  }

        string GasLabel { get;  }
        string GasFlow { get; }
    }
}
