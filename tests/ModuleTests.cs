/*
 * Checks that starting the host registers the view-model assembly's types with the expected
 * lifetimes, then resolves every such registration and checks that it yields its mapped concrete
 * type.
 */
using System.Linq;
using CalroVex.MercuryCommonViewModels.ViewModel;
using Unity;
using Xunit;

namespace Tests
{
    public class ModuleTests : HostTest
    {
        [Fact]
        public void InitializeRegistersTheViewModelsWithTheirLifetimesAndEachResolves()
        {
            // Only registrations whose mapped type lives in the view-model assembly count, so the
            // host's and the container's other registrations stay out of the 25.
            var registered = Container.Registrations.Where(r => r.MappedToType.Assembly == typeof(ISequenceResetViewModel).Assembly).ToList();
            Assert.Equal(25, registered.Count);
            // The tokens view model must come back as one shared instance, while the toolbar view
            // model is built anew on each resolve.
            Assert.Same(Resolve<ITokensViewModel>(), Resolve<ITokensViewModel>());
            Assert.NotSame(Resolve<IFileManagerToolbarViewModel>(), Resolve<IFileManagerToolbarViewModel>());

            // WPF is not there under Mono, so only the view models that need it may fail, and for that alone.
            foreach (var registration in registered)
            {
                try
                {
                    // Resolving by the registered interface must give exactly the mapped type; the
                    // catch below lets a failure through only when its text mentions
                    // PresentationFramework.
                    Assert.IsType(registration.MappedToType, Container.Resolve(registration.RegisteredType));
                }
                catch (System.Exception e) when (e.ToString().Contains("PresentationFramework"))
                {
                }
            }
        }
    }
}
