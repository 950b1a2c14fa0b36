/*
 * Base contract for test-service view models: a bindable collection view of tests, its item count
 * and a lost-focus command, plus a grouped signals enumeration.
 */
using System.Windows.Data;
using System.Windows.Input;
using CalroVex.MercuryCommonTestService;
using CalroVex.PrismUtility;

namespace CalroVex.MercuryCommonViewModels.ViewModel
{
    public enum GroupedSignalsEnum
    {
        ServiceModulated,
        ServiceMultiSample,
    }

    public interface IBaseTestViewModel : IViewModel<ITestService>
    {
        CollectionViewSource Tests { get; set; }
        int ItemCount { get; }
        ICommand LostFocus { get; }
    }
}
