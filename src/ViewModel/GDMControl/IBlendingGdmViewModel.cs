/*
 * Declares a view model for blending two gas channels, A and B, over a Mercury instrument model.
 * Each channel has its own selection, and validatable flow and percent-B inputs each have their
 * own set command.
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

    public interface IBlendingGdmViewModel : IViewModel<IMercuryInstrument>, INotifyPropertyChanged, IDisposable
    {
        ICommand FlowrateSetCommand { get; }
        ICommand PercentSetCommand { get; }

        BlendingChannelSelectionEnum GasASelection { get; set; }
        BlendingChannelSelectionEnum GasBSelection { get; set; }

        /// <summary>
        /// Both GasASelection and GasBSelection take their values from the keys of these pairs.
        /// </summary>
        List<KeyValuePair<BlendingChannelSelectionEnum, string>> ChannelList { get; }
       
        string GasFlow { get;  }
        string BalanceFlow { get;  }

        IValidatableProperty GDMFlowControlInput { get; }
        IValidatableProperty GDMPercentBControlInput { get; }

        string FlowUnits { get;  }

        /// <summary>
        /// Reported for each channel separately, so either gas can be flagged on its own.
        /// </summary>
        bool GasAisValid { get; }
        bool GasBisValid { get; }
    }
}
