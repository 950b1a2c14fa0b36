using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CalroVex.InstrumentSupport;
using CalroVex.MercuryCommonApplicationService;
using CalroVex.MercuryCommonTestService;
using CalroVex.MercuryCommonTestService.Enums;
using CalroVex.MercuryCommonTestService.Model;
using CalroVex.MercuryCommonTestService.Model.Enums;
using CalroVex.PrismUtility;

namespace CalroVex.MercuryCommonViewModels.ViewModel
{
    /// <summary>
    /// Base Running Method Segment ViewModel that Hopefully multiple test shells can use
    /// </summary>
    class RunningMethodSegmentSelectionViewModel : DialogAwareViewModel<ITestService>, IRunningMethodSegmentSelectionViewModel
    {


        /// <summary>
        /// Group of running method segments
        /// </summary>
        private ObservableCollection<ISegment> _collection = new ObservableCollection<ISegment>();

        /// <summary>
        /// Constructor for RunningMethodSegmentSelectionViewModel
        /// </summary>
        /// <param name="applicationService"></param>
        public RunningMethodSegmentSelectionViewModel(IApplicationService applicationService)
        {

        }





        /// <summary>
        /// Updates the current collection from entire method so ends can't be selected
        /// </summary>
        public void UpdateCollectionToTestService()
        {
            // The list comes from the test service's modified segment source, not from
            // SegmentSource.
            var collection = (Model as ICurrenTestSupport).Current.TestService.ModifiedSegmentSource();
            // With no running test, the list is left as it is.
            if ((this.Model as IRunningTestSupport).Running == null)
            {
                Collection = collection;
            }
            else if (!(this.Model as IRunningTestSupport).Running.Procedure.Segments.Any(x => x.Type == SegmentType.End))
            {
                // If the running procedure has no End segment yet, the list keeps its End
                // segments unchanged.
                Collection = collection;
            }
            else
            {
                if (collection.Any(x => x.Type == SegmentType.End))
                {
                    // Removes only the first End segment. Any further End segments stay
                    // selectable.
                    collection.Remove(collection.FirstOrDefault(x => x.Type == SegmentType.End));
                }
                Collection = collection;
            }
            
        }

        /// <summary>
        /// Called when Dialog is opened
        /// </summary>
        public override void OnDialogOpened(Prism.Services.Dialogs.IDialogParameters parameters)
        {
            base.OnDialogOpened(parameters);
        }

        /// <summary>
        /// Called when Dialog is closed
        /// </summary>
        public override void OnDialogClosed()
        {
            base.OnDialogClosed();
        }


        /// <summary>
        /// Gets and Sets group of running method segments
        /// </summary>
        public ObservableCollection<ISegment> Collection
        {
            get { return _collection; }
            set
            {
                _collection = value;
                RaisePropertyChanged(nameof(Collection));
            }
        }

        /// <summary>
        /// Add a segment through the abstract running method service
        /// </summary>
        /// <param name="segment">Segment to Add</param>
        public void AddSegment(Segment segment)
        {
            // Segments are added only while the run status is Editing. In any other state the call
            // does nothing.
            if (Model.InstrumentService.Cortex.ProcedureRunStatus != MercuryProcedureRunStatus.Editing)
                return;
            ((ITestSupport)Model).AddSegment(segment, SegmentCollection.Running);
        }
    }
}
