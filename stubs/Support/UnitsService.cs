// Stand-in for the maker's units service (outside code, not available): a small working
// replacement, called members only. Converts base-unit values to display text and names the
// display units, through the application's shared variables handler.
using System;
using CalroVex.CommonComponents.Variables;
using CalroVex.Utils.MainApp;

namespace CalroVex.MercuryCommonUnitsService
{
    public interface IUnitsService
    {
        /// <summary>
        /// The base-unit value converted to display units and formatted, without units. A
        /// difference (isDelta) is converted without offset; decimalPlaces above 0 overrides the
        /// preferences.
        /// </summary>
        string ConvertToDisplay(Guid displayId, double value, bool isDelta = false, int decimalPlaces = 0);

        string ConvertToDisplay(IVariableDisplay variable, double value, bool isDelta = false, int decimalPlaces = 0);

        string GetDisplayUnits(Guid displayId);

        string GetDisplayUnits(IVariableDisplay variable);
    }

    public class UnitsService : IUnitsService
    {
        private static IVariablesHandler Handler => MainApp.VariablesHandler;

        public string ConvertToDisplay(Guid displayId, double value, bool isDelta = false, int decimalPlaces = 0)
        {
            return ConvertToDisplay(Handler.GetVariable(displayId), value, isDelta, decimalPlaces);
        }

        public string ConvertToDisplay(IVariableDisplay variable, double value, bool isDelta = false, int decimalPlaces = 0)
        {
            var handler = Handler;
            return handler.Format(variable, handler.ToDisplay(variable, value, null, isDelta), decimalPlaces);
        }

        public string GetDisplayUnits(Guid displayId)
        {
            return GetDisplayUnits(Handler.GetVariable(displayId));
        }

        public string GetDisplayUnits(IVariableDisplay variable)
        {
            return Handler.GetDisplayUnits(variable);
        }
    }
}
