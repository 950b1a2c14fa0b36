/*
 * Signal contract with name, value, units, visibility, enum id and text, and checkbox state,
 * observable through property change notifications.
 */
using System.ComponentModel;

namespace CalroVex.MercuryCommonViewModels.Shared
{
    public interface ISignal : INotifyPropertyChanged
    {
        string Name { get; set; }

        string Value { get; set; }

        string Units { get; set; }
        bool Visible { get; set; }
        int EnumId { get; set; }
        string EnumString { get; set; }
        bool SelectedCheckBox { get; set; }
    }
}
