// Stand-in for the maker's instrument plug-in delegate as the application and calibration services
// hand it out (outside code, not available): a small working replacement, called members only.
// Calibration files use the plain .tcalset format of CalibrationSetFile.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CalroVex.InstrumentSupport;
using CalroVex.MercuryCommonCalibrationService;
using CalroVex.MercuryDeviceSupport;

namespace CalroVex.MercuryCommonApplicationService
{
    /// <summary>The instrument plug-in: its model and its calibration files.</summary>
    public interface IPluginDelegate
    {
        /// <summary>Raised after <see cref="ApplyCalibration"/> sent calibrations to the instrument.</summary>
        event EventHandler<IReadOnlyList<ICalibrationSummaryBase>> CalibrationsApplied;

        InstrumentModels Model { get; }

        /// <summary>
        /// Sends the calibrations to the instrument. With <paramref name="rejectInvalid"/> nothing is
        /// sent when one of them holds bad data; otherwise bad ones are left out. False when nothing
        /// was sent or the instrument is offline.
        /// </summary>
        bool ApplyCalibration(IEnumerable<ICalibrationSummaryBase> summaries, bool rejectInvalid);

        /// <summary>Reads a .tcalset file; an empty name reads the plug-in's store of known calibrations.</summary>
        List<ICalibrationSummaryBase> LoadCalibrationSummaries(string fileName);

        /// <summary>Writes a .tcalset file; an empty name writes the plug-in's store of known calibrations.</summary>
        void SaveCalibrationSummaries(IEnumerable<ICalibrationSummaryBase> summaries, string fileName);
    }

    /// <summary>
    /// The plug-in delegate. Its store of known calibrations is "Calibrations.tcalset" in the
    /// application's instrument folder; the host sets <see cref="Model"/>.
    /// </summary>
    public class PluginDelegate : IPluginDelegate
    {
        private const string StoreFileName = "Calibrations.tcalset";

        private readonly IMercuryInstrument _instrument;
        private readonly IApplicationService _applicationService;

        public PluginDelegate(IMercuryInstrument instrument, IApplicationService applicationService)
        {
            _instrument = instrument ?? throw new ArgumentNullException(nameof(instrument));
            _applicationService = applicationService ?? throw new ArgumentNullException(nameof(applicationService));
        }

        public event EventHandler<IReadOnlyList<ICalibrationSummaryBase>> CalibrationsApplied;

        public InstrumentModels Model { get; set; }

        /// <summary>Full path of the store of known calibrations.</summary>
        private string StorePath => Path.Combine(_applicationService.AllUsersInstrumentPath, StoreFileName);

        public bool ApplyCalibration(IEnumerable<ICalibrationSummaryBase> summaries, bool rejectInvalid)
        {
            var list = (summaries ?? Enumerable.Empty<ICalibrationSummaryBase>()).ToList();
            var good = list.Where(s => s?.InstrumentResponse != null && s.InstrumentResponse.IsValid).ToList();
            if (good.Count == 0 || (rejectInvalid && good.Count != list.Count) || _instrument.Cortex.IsOnline != true)
            {
                return false;
            }

            foreach (var summary in good)
            {
                _instrument.Cortex.SetCalibration(summary.InstrumentResponse);
            }

            CalibrationsApplied?.Invoke(this, good);
            return true;
        }

        public List<ICalibrationSummaryBase> LoadCalibrationSummaries(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return File.Exists(StorePath) ? CalibrationSetFile.Read(StorePath) : new List<ICalibrationSummaryBase>();
            }

            return CalibrationSetFile.Read(fileName);
        }

        public void SaveCalibrationSummaries(IEnumerable<ICalibrationSummaryBase> summaries, string fileName)
        {
            CalibrationSetFile.Write(string.IsNullOrEmpty(fileName) ? StorePath : fileName, summaries);
        }
    }
}
