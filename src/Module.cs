/*
 * Pairs view-model interfaces with their concrete classes when the module is initialized, by
 * calling the inherited generic Register once for each pair. Code that looks up one of these
 * interfaces through the base module's registrations is given the class paired with it here. The
 * aliases below let types from the calibration, scheduling and GDM-control sub-namespaces be
 * written with a short prefix.
 */
using CalroVex.PrismUtility;
using CalroVex.MercuryCommonViewModels.ViewModel;
using CalibrationViewModels = CalroVex.MercuryCommonViewModels.ViewModel.CalibrationViewModels;
using GDMControl = CalroVex.MercuryCommonViewModels.ViewModel.GDMControl;
using Scheduling = CalroVex.MercuryCommonViewModels.ViewModel.Scheduling;

namespace CalroVex.MercuryCommonViewModels
{
    class Module : CalroVex.PrismUtility.Module
    {
        #region IModule Members

        /// <summary>
        /// Twenty-five pairs are registered, each given as interface first and implementing class
        /// second.
        /// </summary>
        public override void Initialize()
        {
            // This is the only call that passes false; every other registration below passes true,
            // so this flag is the one setting that sets the toolbar apart for the base Register.
            Register<IFileManagerToolbarViewModel, FileManagerToolbarViewModel>(false);
            Register<IIncompleteViewModel, IncompleteViewModel>(true);
            Register<IDesignViewModel, DesignViewModel>(true);
            Register<IQueuedViewModel, QueuedViewModel>(true);
            Register<INotificationViewModel, NotificationViewModel>(true);
            Register<ICustomViewModel, CustomViewModel>(true);
            Register<IRunningMethodCustomViewModel, RunningMethodCustomViewModel>(true);
            Register<IMethodViewModel, MethodViewModel>(true);
            Register<IRunningMethodSegmentSelectionViewModel, RunningMethodSegmentSelectionViewModel>(true);
            Register<IEmptyViewModel, EmptyViewModel>(true);
            Register<ISequenceResetViewModel, SequenceResetViewModel>(true);
            Register<ISignalSelectionViewModel, SignalSelectionViewModel>(true);
            Register<ITokensViewModel, TokensViewModel>(true);
            Register<ISelectionViewModel, SelectionViewModel>(true);
            // The interface and the class in each aliased pair come from the same sub-namespace,
            // so one alias prefix covers both type arguments.
            Register<CalibrationViewModels.ICalibrationTabSelectionViewModel, CalibrationViewModels.CalibrationTabSelectionViewModel>(true);
            Register<IFirmwareUpgradeViewModel, FirmwareUpgradeViewModel>(true);
            Register<CalibrationViewModels.IServiceTabViewModel, CalibrationViewModels.ServiceTabViewModel>(true);
            Register<CalibrationViewModels.IMfgTabViewModel, CalibrationViewModels.MfgTabViewModel>(true);
            Register<ITrayConfigViewModel, TrayConfigViewModel>(true);
            Register<Scheduling.ISchedulingTabViewModel, Scheduling.SchedulingTabViewModel>(true);
            Register<Scheduling.ISchedulingAddViewModel, Scheduling.SchedulingAddViewModel>(true);
            Register<ICalSetAddViewModel, CalSetAddViewModel>(true);
            Register<ICommonServicePageViewModel, CommonServicePageViewModel>(true);
            Register<GDMControl.IBlendingGdmViewModel, GDMControl.BlendingGdmViewModel>(true);
            Register<GDMControl.IBalanceGdmViewModel, GDMControl.BalanceGdmViewModel>(true);
        }
        #endregion

    }
}
