// Stand-in for the maker's thermal resources library (outside code, not available): the strings
// and images the module uses. Strings are plain English written from each resource's name; the
// images are blank placeholder bitmaps made in code (their Tag holds the resource name).
using System.Drawing;

namespace CalroVex.ThermalResources.Properties
{
    /// <summary>
    /// Returns each text resource as a fixed English string that stays the same whatever the
    /// current UI culture, and each image as a newly made transparent bitmap of a fixed size; the
    /// class offers no ResourceManager or Culture property, so no other resource, and no other
    /// language, can be read through it.
    /// </summary>
    public static class Resources
    {
        // Status and general words.
        public static string Idle => "Idle";
        public static string IdleReading => "Idle (reading)";
        public static string Running => "Running";
        public static string PreTest => "Pre-test";
        public static string PostTest => "Post-test";
        public static string WaitingForUser => "Waiting for user";
        public static string NoSegment => "No segment";
        public static string Complete => "Complete";
        public static string Default => "Default";
        public static string NA => "N/A";
        public static string Warning => "Warning";
        public static string StringWarning_ => "Warning!";
        public static string Ok => "OK";
        public static string Cancel => "Cancel";
        public static string Close => "Close";
        public static string CloseTrios => "Close application";
        public static string Retry => "Retry";
        public static string CalroVexTitle => "Instrument control";
        public static string ButtonPressed => "button pressed";
        public static string OnThe => "on the";

        // Signals and readings.
        public static string Signals => "Signals";
        public static string SignalSelection => "Signal selection";
        public static string ShowBasicSignals => "Show basic signals";
        public static string ShowExtendedSignals => "Show extended signals";
        public static string MethodTime => "Method time";
        public static string RemainingSegmentTime => "Remaining segment time";
        public static string RemainingTime => "Remaining time";
        public static string min => "min";
        public static string Temperature => "Temperature";
        public static string Weight => "Weight";

        // Balance.
        public static string BalanceIsOverrange => "Balance is over range";
        public static string BalanceIsUnderRange => "Balance is under range";
        public static string BalanceIsSteady => "Balance is steady";
        public static string BalanceIsStabilizing => "Balance is stabilizing";

        // Gas delivery.
        public static string Gas => "Gas";
        public static string AuxiliaryGas => "Auxiliary gas";

        // Queues and sequences.
        public static string IncompleteQueue => "incomplete queue";
        public static string ResetSequence => "Reset sequence";
        public static string ResetSequenceOptions => "Reset sequence options";
        public static string SequenceFiles => "Sequence files";
        public static string SelectSegments => "Select segments";
        public static string RunInDesignQueue => "Run {0} in the design queue";
        public static string RunInRunningQueue => "Run {0} in the running queue";
        public static string RunInIncompleteQueue => "Run {0} in the incomplete queue";
        public static string LoadAndStartSequenceFormat => "Load and start {0} at {1}";
        public static string AreYouSureDeleteSchedSequence => "Are you sure you want to delete the scheduled sequence?";

        // Template tokens.
        public static string InsertTemplateToken => "Insert template token";
        public static string InstrumentSerialNumber => "Instrument Serial Number";
        public static string InstrumentType => "Instrument Type";
        public static string InstrumentName => "Instrument Name";
        public static string Holder => "Holder";
        public static string Operator => "Operator";
        public static string project => "Project";
        public static string SampleName => "Sample Name";
        public static string ProcedureName => "Procedure Name";
        public static string rundate => "Run Date";
        public static string runnumber => "Run Number";
        public static string runtime => "Run Time";
        public static string CellSerialNumber1 => "Cell Serial Number 1";

        // Calibration.
        public static string CalibrationSet => "Calibration set";
        public static string CalibrationSetup => "Calibration setup";
        public static string TempCalibration => "Temperature calibration";
        public static string CalibrationSentToInstrumentSuccessfully => "{0} sent to the instrument successfully.";
        public static string FailedToSendCalibrationToInstrument => "Failed to send {0} to the instrument.";
        public static string CalibrationContainsBadData => "The calibration contains bad data.";
        public static string InstrumentNotIdle => "The instrument is not idle.";
        public static string DuplicateFlowInTable => "The table holds the flow {0} more than once. Change or remove one of its rows.";

        // Firmware upgrade.
        public static string FirmwareInstall => "Firmware install";
        public static string Install => "Install";
        public static string InstallAvailable => "Install available";
        public static string Installing => "Installing";
        public static string InstallComplete => "Install complete";
        public static string InstallFailed => "Install failed";
        public static string InstallModuleFailed => "Installing {0} failed.";
        public static string CompletedUpgrade => "Upgrade of {0} completed.";
        public static string InstrumentRebootRequired => "The instrument must be restarted.";
        public static string SomeVersionsOnInstrumentAreNewerThanFilesOnDisk => "Some versions on the instrument are newer than the files on disk. Install them anyway?";
        public static string Driver => "Driver";
        public static string TouchscreenSoftware => "Touchscreen software";
        public static string MissingFile => "Missing file";
        public static string IncorrectFile => "Incorrect file";
        public static string CorruptFile => "Corrupt file";
        public static string VersionMismatch => "Version mismatch";
        public static string VersionNotFound => "Version not found";
        public static string AlreadyInProgress => "Already in progress";
        public static string UnknownType => "Unknown type";
        public static string FailInstallOffline => "Install failed: offline";
        public static string UnknownError => "Unknown error";

        // Images: a new blank bitmap on every read, as a resource manager gives a new object.
        public static Bitmap NoProgress => Blank(150, 50, nameof(NoProgress));
        public static Bitmap progresscomplete => Blank(150, 50, nameof(progresscomplete));
        public static Bitmap pan => Blank(32, 32, nameof(pan));
        public static Bitmap pandull => Blank(32, 32, nameof(pandull));
        public static Bitmap pandirty => Blank(32, 32, nameof(pandirty));
        public static Bitmap panerror => Blank(32, 32, nameof(panerror));
        public static Bitmap pantared => Blank(32, 32, nameof(pantared));
        public static Bitmap panpunched => Blank(32, 32, nameof(panpunched));
        public static Bitmap panpreweighed => Blank(32, 32, nameof(panpreweighed));

        private static Bitmap Blank(int width, int height, string name)
        {
            return new Bitmap(width, height) { Tag = name };
        }
    }
}
