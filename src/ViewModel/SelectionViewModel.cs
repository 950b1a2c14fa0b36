/*
 * Keeps the "GeneralRegion" region showing the right view for the instrument's state and exposes
 * commands to switch it by hand. It starts on GeneralView, or on RunningMethodView when a
 * procedure is already in progress. It follows the cortex node's ProcedureRunStatus, the
 * connection state and the auto-sampler's availability. Navigate is the single path for every
 * switch: it requests the region navigation and records the view name in SelectedView. Handlers
 * that run off the UI thread post Navigate back through Dispatcher.BeginInvoke.
 */
using System;
using System.Windows.Input;
using System.Linq;
using Prism.Regions;
using CalroVex.InstrumentSupport;
using CalroVex.InstrumentMercury.Nodes;
using CalroVex.MercuryCommonApplicationService;
using CalroVex.MercuryDeviceSupport;
using CalroVex.PrismUtility;
using System.Threading.Tasks;
using CalroVex.MercuryCommonExecutionService;

namespace CalroVex.MercuryCommonViewModels.ViewModel
{
    /// <summary>
    /// ViewModel to control the switching between different user controls in the Selection View.
    /// This ViewModel supports 'General', 'AutoSampler' and 'Segments' commands.
    /// </summary>
    public class SelectionViewModel : ViewModel<IMercuryInstrument>, ISelectionViewModel
    {
        #region Members

        private readonly IRegionManager _regionManager;
        private IApplicationService     _applicationService;
        private string                  _selectedView;
        private IExecutionService _executionService;

        #endregion Members

        #region Constructors

        /// <summary>
        /// applicationService, executionService and regionManager must all be non-null; each null
        /// argument throws ArgumentNullException.
        /// </summary>
        public SelectionViewModel(IApplicationService applicationService, IExecutionService executionService,
                                  IRegionManager regionManager)
        {
            if (applicationService == null)
                throw new ArgumentNullException(nameof(applicationService));

            _applicationService = applicationService;
            _executionService = executionService ?? throw new ArgumentNullException(nameof(executionService));
            _regionManager = regionManager ?? throw new ArgumentNullException(nameof(regionManager));

            GeneralCommand = new StrongDelegateCommand<object>(OnGeneral, CanGeneral);
            AutoSamplerCommand = new StrongDelegateCommand<object>(OnAutoSampler, CanAutoSampler);
            SegmentsCommand = new StrongDelegateCommand<object>(OnSegments, CanSegments);

            // This first request goes straight to the region manager, so SelectedView stays unset
            // unless the next check navigates.
            _regionManager.RequestNavigate("GeneralRegion", "GeneralView");

            // Any status other than None opens RunningMethodView at startup, so the view matches a
            // procedure that was already in progress.
            if (Model.Cortex.ProcedureRunStatus != MercuryProcedureRunStatus.None)
                Navigate("RunningMethodView");

            Model.Cortex.PropertyChanged += (sender, args) =>
                                            {
                                                // The check runs on a worker task, so the status is
                                                // read when the task runs rather than when the event
                                                // fired; navigation is then posted back to the
                                                // dispatcher.
                                                Task.Factory.StartNew(() =>
                                                {
                                                    if (args.PropertyName == "ProcedureRunStatus")
                                                    {
                                                        var currentCortexNode = sender as MercuryCortexNode;

                                                        if (currentCortexNode != null
                                                            && currentCortexNode.
                                                               ProcedureRunStatus == MercuryProcedureRunStatus.Running)
                                                        {
                                                            Dispatcher.BeginInvoke((Action)(() => Navigate("RunningMethodView")));
                                                        }

                                                        if (currentCortexNode != null
                                                            && currentCortexNode.
                                                               ProcedureRunStatus == MercuryProcedureRunStatus.None)
                                                        {
                                                            // The view is switched back only if the active
                                                            // view's ToString() equals the RunningMethodView
                                                            // full type name, so a view chosen by the user is
                                                            // left in place.
                                                            var activeView = _regionManager.Regions["GeneralRegion"].ActiveViews.FirstOrDefault();
                                                            if (activeView != null && activeView.ToString() == "CalroVex.MercuryCommonViews.Views.RunningMethodView")
                                                            {
                                                                Dispatcher.BeginInvoke((Action)(() => Navigate("GeneralView")));
                                                            }
                                                        }
                                                    }
                                                });
                                            };

            // Disconnect returns to GeneralView whenever the region has any active view, even if
            // that view is already GeneralView.
            Model.ConnectionStateChanged += state =>
                                            {
                                                if (state == InstrumentConnectionState.Disconnected)
                                                {
                                                    var activeViews = _regionManager.Regions["GeneralRegion"].ActiveViews;

                                                    if (activeViews.FirstOrDefault() != null)
                                                    {
                                                        Dispatcher.BeginInvoke((Action)(()=>Navigate("GeneralView")));
                                                    }
                                                }
                                            };

            // The availability handler is attached only if an auto-sampler exists when the
            // constructor runs.
            if (Model.AutoSampler != null)
            {
                Model.AutoSampler.PropertyChanged += (sender, args) =>
                                      Task.Factory.StartNew(() =>
                                                                  {    
                                                                      if (args.PropertyName == "IsAvailable")
                                                                      {
                                                                          // Only a change to unavailable moves the region back
                                                                          // to GeneralView; becoming available does not
                                                                          // navigate.
                                                                          if (!Model.AutoSampler.IsAvailable &&
                                                                              _regionManager.Regions[
                                                                                  "GeneralRegion"].ActiveViews.
                                                                                  FirstOrDefault() != null)
                                                                          {
                                                                              Dispatcher.BeginInvoke(
                                                                                  (Action)
                                                                                      (() => Navigate("GeneralView")));
                                                                          }
                                                                      }
                                                                  });
            }
        }

        /// <summary>
        /// Records the requested name at once, without waiting for navigation to finish, so
        /// SelectedView shows what was asked for.
        /// </summary>
        protected void Navigate(string view)
        {
            _regionManager.RequestNavigate("GeneralRegion", view);
            SelectedView = view;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the "General" command.
        /// </summary>
        public ICommand GeneralCommand { get; private set; }

        /// <summary>
        /// Gets the "Auto Sampler" command.
        /// </summary>
        public ICommand AutoSamplerCommand { get; private set; }

        /// <summary>
        /// Gets the "Segments" command.
        /// </summary>
        public ICommand SegmentsCommand { get; private set; }

        /// <summary>
        /// Gets the name of the selected view.
        /// </summary>
        public string SelectedView
        {
            get { return _selectedView; }
            set
            {
                // No equality check is made: every assignment raises PropertyChanged, even for the
                // same name.
                _selectedView = value;
                RaisePropertyChanged("SelectedView");
            }
        }

        /// <summary>
        /// ExecutionService for instrument control.
        /// </summary>
        public IExecutionService ExecutionService
        {
            get => _executionService;
            protected set => SetProperty(ref _executionService, value, nameof(ExecutionService));
        }

        #endregion Properties

        #region Methods

        private void OnGeneral(object arg)
        {
            Navigate("GeneralView");
        }

        private bool CanGeneral(object arg)
        {
            return true;
        }

        private void OnAutoSampler(object arg)
        {
            // The T1400, T2500 and T3200 models use the multi-sample auto-sampler view; all other
            // models get AutoSamplerView.
            if (_applicationService.PluginDelegate.Model == InstrumentModels.T1400 ||
                _applicationService.PluginDelegate.Model == InstrumentModels.T2500 ||
                _applicationService.PluginDelegate.Model == InstrumentModels.T3200)
            {
                Navigate("MultiSampleAutoSamplerView");
                return;
            }
            Navigate("AutoSamplerView");
        }

        private bool CanAutoSampler(object arg)
        {
            return true;
        }

        private void OnSegments(object arg)
        {
            // The Segments command opens the same RunningMethodView that the running-status
            // handler opens.
            Navigate("RunningMethodView");
        }

        private bool CanSegments(object arg)
        {
            return true;
        }

        #endregion Methods
    }
}
