/*
 * Fill modes passed to IDesignViewModel.FillField, each pinned to an explicit number from zero to
 * five.
 */
namespace CalroVex.MercuryCommonViewModels.ViewModel
{
    public enum FillType
    {
        FillDownSelectedData = 0,
        FillUpSelectedData = 1,
        FillDownAndIncrement = 2,
        FillUpAndDecrement = 3,
        ApplyToAllRows = 4,
        BoxSelectionFill = 5,
    }
}
