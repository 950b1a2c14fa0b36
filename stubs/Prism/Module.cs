// Stand-in for the maker's MVVM utility library (outside code, not available): the module base
// class, written from its caller src/Module.cs. Registrations go to the host's container.
using Unity;
using Unity.Lifetime;

namespace CalroVex.PrismUtility
{
    /// <summary>
    /// Base of a module: the host creates it and calls <see cref="Initialize"/>, which registers the
    /// module's types with the shared container.
    /// </summary>
    public abstract class Module
    {
        /// <summary>Registers the module's types.</summary>
        public abstract void Initialize();

        /// <summary>
        /// Binds <typeparamref name="TInterface"/> to <typeparamref name="TImplementation"/>.
        /// <paramref name="singleton"/> true: one shared instance for every resolve; false: a new
        /// instance per resolve.
        /// </summary>
        protected void Register<TInterface, TImplementation>(bool singleton) where TImplementation : TInterface
        {
            ITypeLifetimeManager lifetime = singleton
                ? (ITypeLifetimeManager)new ContainerControlledLifetimeManager()
                : new TransientLifetimeManager();
            ModuleContainer.Get().RegisterType<TInterface, TImplementation>(lifetime);
        }
    }
}
