/*
 * Test-service view model contract that exposes only an edit command.
 */
using System.Windows.Input;
using CalroVex.MercuryCommonTestService;
using CalroVex.PrismUtility;

namespace CalroVex.MercuryCommonViewModels.ViewModel
{
    public interface ICustomViewModel : IViewModel<ITestService>
    {
        ICommand EditCommand { get; }
    }
}
