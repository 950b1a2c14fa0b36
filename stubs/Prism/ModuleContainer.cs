// Stand-in for the maker's MVVM utility library (outside code, not available): the one place that
// holds the container the host creates. Written from its callers in src/; the container work is done
// by the container package the stubs reference.
using Unity;

namespace CalroVex.PrismUtility
{
    /// <summary>
    /// Holds the single container shared by <see cref="Module"/> registrations and
    /// <see cref="ViewModel{TM}.Resolve{T}"/>. The host sets <see cref="Current"/> once at start-up,
    /// before any module is initialized or any view model is built.
    /// </summary>
    public static class ModuleContainer
    {
        public static IUnityContainer Current { get; set; }

        internal static IUnityContainer Get()
        {
            return Current ?? throw new System.InvalidOperationException(
                "ModuleContainer.Current has not been set by the host.");
        }
    }
}
