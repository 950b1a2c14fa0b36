namespace CalroVex.MercuryCommonViewModels.ViewModel
{
    #region Client Services
    using System.ComponentModel;
    #endregion

    /// <summary>
    /// A signal as shown in the UI. IddEnum and IddString are two forms of the same signal id and
    /// should be kept consistent. Clone returns a new object with the same property values, so a
    /// clone can be edited without changing the original.
    /// </summary>
    public interface IUiSignal : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets the user string.
        /// </summary>
        /// <value>
        /// The user string.
        /// </value>
        [DisplayName("UserString")]
        [Description("A Human Readable Signal Name")]
        string UserString { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this signal is selected.
        /// </summary>
        /// <value>
        /// <c>true</c> if selected; otherwise, <c>false</c>.
        /// </value>
        [DisplayName("Selected")]
        [Description("A flag used to express the chosen choice")]
        bool Selected { get; set; }

        /// <summary>
        /// Gets or sets the unique identifier.
        /// </summary>
        /// <value>
        /// The unique identifier.
        /// </value>
        [DisplayName("IddEnum")]
        [Description("An Integer Representation of the Signal, which corresponds to a RequestCenter Signal id")]
        int IddEnum { get; set; }

        /// <summary>
        /// Gets or sets the idd string.
        /// </summary>
        /// <value>
        /// The idd string.
        /// </value>
        [DisplayName("IddString")]
        [Description("An String Representation of the Signal, which corresponds to a RequestCenter Signal id")]
        string IddString { get; set; }

        /// <summary>
        /// Clone Signal Instance
        /// </summary>
        /// <returns>New Signal object with identicle property values</returns>
        IUiSignal Clone();
    }
}
