namespace CalroVex.MercuryCommonViewModels.ViewModel
{
    #region Using Directives

    using MercuryCommonTestService;
    using PrismUtility;
    using MercuryCommonTestService.Model;
    using MercuryCommonTestService.Model.Enums;

    #endregion

    /// <summary>
    /// Provides an instance of the MethodViewModel Class.
    /// </summary>
    internal class MethodViewModel : ViewModel<ITestService>, IMethodViewModel
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the MethodViewModel class.
        /// </summary>
        public MethodViewModel()
        {
            // New segments go to DefaultCollection, Read unless set otherwise, while running
            // segments are not being edited.
            this.DefaultCollection = SegmentCollection.Read;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds a new Segment to the Procedure's current SegmentCollection.
        /// </summary>
        /// <param name="segment">The input Segment.</param>
        public void AddSegment(Segment segment)
        {
            ((ITestSupport)Model).AddSegment(segment, ((IRunningTestSupport)Model).IsEditingRunningSegments ? SegmentCollection.Running : DefaultCollection);
        }

        #endregion

        public SegmentCollection DefaultCollection { get; set; }
    }
}
