using CalroVex.CommonComponents.Variables;
using CalroVex.Utils.MainApp;

namespace CalroVex.MercuryCommonViewModels.ViewService
{
    /// <summary>
    /// Gives view models that are not handed one the application's variables handler.
    /// </summary>
    public static class AppVariablesHelper
    {
        /// <summary>
        /// The variables handler of the running application.
        /// </summary>
        public static IVariablesHandler VariablesHandler => (MainApp.App as IVariablesApp).VariablesHandler;
    }
}
