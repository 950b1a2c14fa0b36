namespace CalroVex.MercuryCommonViewModels.ViewModel
{
    /// <summary>
    /// One editable row of a GDM flow calibration table: the flow and the instrument value for it.
    /// </summary>
    public class GdmCalTableRepresentation
    {
        public GdmCalTableRepresentation(float flow, int value)
        {
            Flow = flow;
            Value = value;
        }

        public float Flow { get; set; }

        public int Value { get; set; }
    }
}
