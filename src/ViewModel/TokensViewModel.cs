/*
 * Backs a dialog that offers text tokens and appends the selected ones to the current test's token
 * string. The constructor wires the insert and close commands, then builds the token list from
 * resource strings, adding one more entry depending on instrument type and user level. Inserting
 * turns each selected item into an angle-bracketed, space-free, upper-case tag, and both commands
 * then ask the dialog to close.
 */
namespace CalroVex.MercuryCommonViewModels.ViewModel
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Windows.Input;

    using CalroVex.InstrumentSupport;
    using CalroVex.MercuryCommonApplicationService;
    using CalroVex.MercuryCommonTestService;
    using CalroVex.MercuryCommonTestService.Model;
    using CalroVex.PrismUtility;
    using CalroVex.ThermalResources.Properties;

    /// <summary>
    /// TokensViewModel
    /// </summary>
    public class TokensViewModel: DialogAwareViewModel<ITestService>, ITokensViewModel
    {
        #region Fields
        
        /// <summary>
        /// Backing field for Tokens, written through the property's setter so that change
        /// notification is raised.
        /// </summary>
        private List<string> _tokens;
        
        #endregion Fields


        #region Constructors
        
        /// <summary>
        /// TokensViewModel
        /// </summary>
        /// <param name="applicationService">ApplicationService</param>
        public TokensViewModel(IApplicationService applicationService)
        {
            InsertCommand = new StrongDelegateCommand<object>(OnInsertButton);
            CloseCommand = new StrongDelegateCommand<object>(OnCloseButton);

            // Assigned through the protected setter so bound views are notified, and the order of
            // this initializer is the order in which tokens are listed.
            Tokens = new List<string>
            {
                Resources.InstrumentSerialNumber,
                Resources.InstrumentType,
                Resources.InstrumentName,
                Resources.Holder,
                Resources.Operator,
                Resources.project,
                Resources.SampleName,
                Resources.ProcedureName,
                Resources.rundate,
                Resources.runnumber,
                Resources.runtime
            };

            // The cell serial number token is added only when the instrument reports type TGADSC
            // and the user level compares at or below ServiceEngineer. Model is read here, so it
            // must already be available during construction.
            if (((IMercuryInstrumentBase)Model.InstrumentService).GetInstrumentType == MercuryInstrumentTypes.TGADSC && Model.ApplicationService.UserLevel <= UserLevel.ServiceEngineer)
            {
                Tokens.Add(Resources.CellSerialNumber1);
            }
        }
        
        #endregion Constructors

        #region Properties
        /// <summary>
        /// Tokens
        /// </summary>
        public List<string> Tokens
        {
            get { return _tokens; }
            protected set { RaisePropertyChanged(value, ref _tokens, () => Tokens); }
        }

        #region Commands

        /// <summary>
        /// InsertCommand
        /// </summary>
        public ICommand InsertCommand { get; protected set; }


        /// <summary>
        /// CloseCommand
        /// </summary>
        public ICommand CloseCommand { get; protected set; }
        #endregion Commands
        #endregion Properties

        #region Methods
        /// <summary>
        /// OnInsertButton
        /// </summary>
        /// <param name="arg">arg</param>
        private void OnInsertButton(object arg)
        {
            // Tags are gathered here and appended in a single step, so an empty selection appends
            // nothing but still closes the dialog.
            string tokenString = "";
            var tokens = arg as IList;
            if (arg != null)
            {
                foreach (object token in tokens)
                {
                    // Spaces are stripped and the text is upper-cased, so a token reading "Run
                    // Date" becomes "<RUNDATE>", and two selections give "<RUNDATE><RUNTIME>".
                    tokenString = tokenString + "<" + token.ToString().Replace(" ", "").ToUpper() + ">";
                }
                ((ICurrenTestSupport)Model).Current.Tokens += tokenString;
            }
            // Closes the dialog with no result, whether or not anything was inserted.
            RaiseRequestClose(null);
        }

        /// <summary>
        /// OnCloseButton
        /// </summary>
        /// <param name="arg">arg</param>
        private void OnCloseButton(object arg)
        {
            // Closes the dialog without changing the current test's tokens.
            RaiseRequestClose(null);
        }
        #endregion Methods

    }
}
