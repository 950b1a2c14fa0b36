namespace CalroVex.MercuryCommonViewModels.ViewModel
{
    /// <summary>
    /// The eight GDM flow calibration tables shown on the service page.
    /// </summary>
    public enum DisplayPanelTypes
    {
        BaseNitrogen,
        BaseHelium,
        SampleNitrogen,
        SampleHelium,
        WetLine1Nitrogen,
        WetLine2Nitrogen,
        DryLine1Nitrogen,
        DryLine2Nitrogen
    }
}
