// Stand-in for the maker's test queue service (outside code, not available): its enums, called members only.
namespace CalroVex.MercuryCommonTestService
{
    /// <summary>Where a test stands in the queues.</summary>
    public enum MercuryTestStatus
    {
        Design,
        Ready,
        Queued,
        Running,
        Incomplete,
    }

    /// <summary>Kind of procedure a test runs.</summary>
    public enum MercuryProcedureType
    {
        Custom,
        Expand,
        POP,
        LongTermCreep,
    }

    /// <summary>Test modes offered in the form (see ITestPluginDelegate.GetModeList).</summary>
    public enum MercuryTestMode
    {
        Standard,
        Modulated,
        Diagnostic,
    }

    /// <summary>Which sensor a tray pan sits on.</summary>
    public enum MercurySensorLocation
    {
        Reference,
        Sample,
    }
}

namespace CalroVex.MercuryCommonTestService.Enums
{
    /// <summary>Kind of procedure segment.</summary>
    public enum SegmentType
    {
        Equilibrate,
        Isothermal,
        Ramp,
        UserInput,
        TrioScript,
        End,
    }
}

namespace CalroVex.MercuryCommonTestService.Model.Enums
{
    /// <summary>A view over the test list (see TestService.GetListFilteredTests).</summary>
    public enum FilterType
    {
        Design,
        Running,
        Incomplete,
        Selected,
        Scheduled,
    }

    /// <summary>Which segment list an edit works on.</summary>
    public enum SegmentCollection
    {
        /// <summary>The current test's procedure.</summary>
        Read,
        /// <summary>The running test's procedure.</summary>
        Running,
        /// <summary>The current test's procedure, edited from the form.</summary>
        ProgramSegment,
    }
}
