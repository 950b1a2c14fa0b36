/*
 * Checks that the common service page view model copies the GDM calibration tables from the
 * instrument into editable rows, sends the chosen table back on Apply and refills the rows from
 * the last sent table on Reset. The instrument and GDM are the concrete types from the container,
 * so the test sets their tables directly and reads them back after each command. A table the GDM
 * does not fill, such as base nitrogen, comes out empty.
 */
using System.Collections.Generic;
using System.Linq;
using CalroVex.InstrumentSupport;
using CalroVex.MercuryCommonApplicationService;
using CalroVex.SystemWindowsForms;
using CalroVex.MercuryCommonViewModels.ViewModel;
using Xunit;

namespace Tests
{
    public class ServicePageTests : HostTest
    {
        private MercuryInstrument Instrument => (MercuryInstrument)Resolve<IMercuryInstrument>();
        private MercuryGdm Gdm => (MercuryGdm)Instrument.GDM;

        [Fact]
        public void ServicePageReadsAppliesAndResetsTheGdmCalibrationTables()
        {
            Instrument.SerialNumber = "SN-7";
            Gdm.SampleHeliumFlowCalTable = new Dictionary<float, int> { { 10f, 100 }, { 20f, 200 } };
            Gdm.DryLine2NitrogenFlowCalTable = new Dictionary<float, int> { { 5f, 55 } };
            var page = Resolve<ICommonServicePageViewModel>();

            page.Initialize();
            Assert.Equal("SN-7", page.InstrumentSerialNumber);
            Assert.Equal(Gdm.SampleHeliumFlowCalTable, page.InstrumentSampleHelium);
            Assert.Equal(new[] { 10f, 20f }, page.SampleHelium.Select(r => r.Flow));
            Assert.Equal(new[] { 55 }, page.DryLine2Nitrogen.Select(r => r.Value));
            Assert.Empty(page.BaseNitrogen);

            page.SampleHelium[1].Value = 250;
            page.SampleHelium.Add(new GdmCalTableRepresentation(30f, 300));
            // TypeToSend picks the one table Apply sends; the dry-line nitrogen table stays as it
            // was.
            page.TypeToSend = DisplayPanelTypes.SampleHelium;
            page.Apply.Execute(null);
            var sent = new Dictionary<float, int> { { 10f, 100 }, { 20f, 250 }, { 30f, 300 } };
            Assert.Equal(sent, Gdm.SampleHeliumFlowCalTable);
            Assert.Equal(sent, page.InstrumentSampleHelium);
            Assert.Equal(new Dictionary<float, int> { { 5f, 55 } }, Gdm.DryLine2NitrogenFlowCalTable);

            page.SampleHelium[0].Value = 1;
            page.SampleHelium.RemoveAt(2);
            // Reset throws away the edits: row 0 goes back to 100 and the removed 30 row returns.
            page.Reset.Execute(null);
            Assert.Equal(sent, page.SampleHelium.ToDictionary(r => r.Flow, r => r.Value));

            // The instrument keys its table by flow, so a doubled flow is told to the user and not sent.
            string told = null;
            ((ApplicationService)Resolve<IApplicationService>()).MessageBoxAnswer = (caption, text, buttons, icon) => { told = text; return DialogResult.OK; };
            // A second row for flow 10 would give a duplicate key; Apply shows a message naming 10
            // and sends nothing, while the page keeps all four rows.
            page.SampleHelium.Add(new GdmCalTableRepresentation(10f, 999));
            page.Apply.Execute(null);
            Assert.Contains("10", told);
            Assert.Equal(sent, Gdm.SampleHeliumFlowCalTable);
            Assert.Equal(sent, page.InstrumentSampleHelium);
            Assert.Equal(4, page.SampleHelium.Count);
        }
    }
}
