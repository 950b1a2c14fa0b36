using System;
using System.IO;
using System.Threading;
using Unity;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Each test starts the host as the example does, in a folder of its own, so the module's shared
    /// view models and the services begin fresh.
    /// </summary>
    public abstract class HostTest : IDisposable
    {
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "mercury-tests", Guid.NewGuid().ToString("N"));
        protected readonly IUnityContainer Container;

        protected HostTest()
        {
            Container = Example.Host.Start(Folder);
        }

        protected T Resolve<T>() => Container.Resolve<T>();

        /// <summary>Waits for work the view models do on pool threads, failing after ten seconds.</summary>
        protected static void WaitFor(Func<bool> condition)
        {
            Assert.True(SpinWait.SpinUntil(condition, 10000), "Timed out waiting for the view model.");
        }

        public void Dispose()
        {
            Container.Dispose();
            if (Directory.Exists(Folder))
            {
                Directory.Delete(Folder, true);
            }
        }
    }
}
