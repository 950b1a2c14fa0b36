/*
 * Test-service view model with no members of its own, used as a blank view.
 */
using CalroVex.MercuryCommonTestService;
using CalroVex.PrismUtility;

namespace CalroVex.MercuryCommonViewModels.ViewModel
{
    public class EmptyViewModel : ViewModel<ITestService>, IEmptyViewModel
    {
    }
}
