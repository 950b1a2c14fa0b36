// Stand-in for the maker's main-application utility (outside code, not available): the running
// application object, which offers the variables handler. Called members only.
using System;
using CalroVex.CommonComponents.Variables;

namespace CalroVex.Utils.MainApp
{
    /// <summary>
    /// Holds the running application. Until the host sets its own, App is an application object
    /// with a variables handler of the standard variable table and default preferences.
    /// </summary>
    public static class MainApp
    {
        public static object App { get; set; } = new DefaultApp();

        /// <summary>
        /// The running application's variables handler: App's, as an IVariablesApp. The other
        /// stand-ins (units, signals, validators, the application service) use this one.
        /// </summary>
        public static IVariablesHandler VariablesHandler =>
            (App as IVariablesApp)?.VariablesHandler
            ?? throw new InvalidOperationException("MainApp.App offers no variables handler.");

        private sealed class DefaultApp : IVariablesApp
        {
            public IVariablesHandler VariablesHandler { get; } = new CommonComponents.Variables.VariablesHandler();
        }
    }
}
