using System.Linq;
using CalroVex.MercuryCommonViewModels.ViewModel;
using Xunit;

namespace Tests
{
    public class ModuleTests : HostTest
    {
        [Fact]
        public void InitializeRegistersTheViewModelsWithTheirLifetimes()
        {
            var registered = Container.Registrations.Where(r => r.MappedToType.Assembly == typeof(ISequenceResetViewModel).Assembly).ToList();
            Assert.Equal(25, registered.Count);
            Assert.Same(Resolve<ITokensViewModel>(), Resolve<ITokensViewModel>());
            Assert.NotSame(Resolve<IFileManagerToolbarViewModel>(), Resolve<IFileManagerToolbarViewModel>());
        }
    }
}
