/*
 * Builds the Unity container for the host and fills it in a fixed order before creating the module
 * by its type name and calling Initialize. The container is published through
 * ModuleContainer.Current and registered as itself. The application service goes in as a
 * ready-made instance. The other services go in as container-owned singletons, with the plug-in
 * delegate resolved early to hand it to the application service. The dialog service, with its
 * named dialogs, is registered last, and the module is created only after every registration is in
 * place.
 */
using System;
using CalroVex.InstrumentSupport;
using CalroVex.MercuryCommonApplicationService;
using CalroVex.MercuryCommonCalibrationService;
using CalroVex.MercuryCommonExecutionService;
using CalroVex.MercuryCommonNotificationService;
using CalroVex.MercuryCommonSchedulingService;
using CalroVex.MercuryCommonSignalsService;
using CalroVex.MercuryCommonTestService;
using CalroVex.MercuryCommonUnitsService;
using CalroVex.MercuryCommonViewModels.ViewModel;
using CalroVex.MercuryCommonViewModels.ViewModel.CalibrationViewModels;
using CalroVex.PrismUtility;
using Prism.Regions;
using Prism.Services.Dialogs;
using Unity;
using Unity.Lifetime;

namespace Example
{
    /// <summary>
    /// The host program's part: the container with the host-side services, the dialog names, and
    /// the module loaded by its type name and initialized.
    /// </summary>
    public static class Host
    {
        /// <summary>The module's type, as the host's plug-in loader names it.</summary>
        public const string ModuleTypeName = "CalroVex.MercuryCommonViewModels.Module, CalroVex.MercuryCommonViewModels";

        /// <summary>
        /// Builds the container, registers the services with the application's files under
        /// <paramref name="dataFolder"/>, registers the dialogs, then loads and initializes the module.
        /// </summary>
        public static IUnityContainer Start(string dataFolder)
        {
            // The container is set on ModuleContainer.Current and registered as its own
            // IUnityContainer before any service is added, so anything that resolves
            // IUnityContainer gets this same instance.
            var container = new UnityContainer();
            ModuleContainer.Current = container;
            container.RegisterInstance<IUnityContainer>(container);

            // The application service is built by hand rather than by the container so that
            // DataFolder can be set first; RegisterInstance then hands out this one object.
            var application = new ApplicationService { DataFolder = dataFolder };
            container.RegisterInstance<IApplicationService>(application);
            Singleton<IMercuryInstrument, MercuryInstrument>(container);
            Singleton<INotificationService, NotificationService>(container);
            Singleton<IPluginDelegate, PluginDelegate>(container);
            // Resolved straight after its registration and stored on the application service;
            // under the container-controlled lifetime, later resolves of IPluginDelegate return
            // this same instance.
            application.PluginDelegate = container.Resolve<IPluginDelegate>();
            Singleton<ITestService, TestService>(container);
            Singleton<IExecutionService, ExecutionService>(container);
            Singleton<ISchedulingService, SchedulingService>(container);
            Singleton<ICalibrationService, CalibrationService>(container);
            Singleton<ISignalsService, SignalsService>(container);
            Singleton<IUnitsService, UnitsService>(container);
            Singleton<IRegionManager, RegionManager>(container);

            // Each RegisterDialog ties a dialog name to a view-model interface; the finished
            // service is then registered as a single instance.
            var dialogs = new DialogService(container);
            dialogs.RegisterDialog<ISequenceResetViewModel>("SequenceResetDialog");
            dialogs.RegisterDialog<CalroVex.MercuryCommonViewModels.ViewModel.Scheduling.ISchedulingAddViewModel>("ScheduleAddDialog");
            dialogs.RegisterDialog<ISignalSelectionViewModel>("SignalSelectionDialog");
            dialogs.RegisterDialog<ITokensViewModel>("TokenSelectionDialog");
            dialogs.RegisterDialog<IFirmwareUpgradeViewModel>("FirmwareUpgradeDialog");
            dialogs.RegisterDialog<IRunningMethodSegmentSelectionViewModel>("RunningMethodSegmentSelectionDialog");
            dialogs.RegisterDialog<ICalSetAddViewModel>("CalSetAddDialog");
            container.RegisterInstance<IDialogService>(dialogs);

            // With throwOnError true, Type.GetType throws if the type or its assembly cannot be
            // found. The second argument lets Activator use a non-public parameterless
            // constructor, and the cast throws InvalidCastException unless the type derives from
            // Module.
            var module = (Module)Activator.CreateInstance(Type.GetType(ModuleTypeName, true), true);
            module.Initialize();
            return container;
        }

        /// <summary>
        /// ContainerControlledLifetimeManager makes the first resolve create the implementation and
        /// the container keep it, so every later resolve of TInterface gets that instance. The
        /// constraint checks at compile time that TImplementation implements TInterface.
        /// </summary>
        private static void Singleton<TInterface, TImplementation>(IUnityContainer container) where TImplementation : TInterface
        {
            container.RegisterType<TInterface, TImplementation>(new ContainerControlledLifetimeManager());
        }
    }
}
