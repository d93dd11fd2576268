namespace Fensavex.Framework.UI.Behaviors
{
    /// <summary>
    /// Provides localization strings for message box controls. If the user wants to use 
    /// their own initialization data, use this class so the UIMessageBoxScript knows
    /// what to do.
    /// </summary>
    public class MessageBoxDescription
    {
        #region Fields

        /// <summary>
        /// The localization ID for the header text
        /// </summary>
        private string _headerTextID;

        /// <summary>
        /// The localization ID for the body text
        /// </summary>
        private string _bodyTextID;

        /// <summary>
        /// The localization ID's for the different button texts
        /// </summary>
        private string[] _buttonTextIDs;

        #endregion

        #region Constructors

        /// <summary>
        /// Arrays are kept by reference; the button ID count must match the behavior's button
        /// names, or binding throws.
        /// </summary>
        public MessageBoxDescription(string headerTextID, string bodyTextID, string[] buttonTextIDs)
        {
            _headerTextID = headerTextID;
            _bodyTextID = bodyTextID;
            _buttonTextIDs = buttonTextIDs;
        }

        #endregion

        /// <summary>
        /// The localization ID for the header text
        /// </summary>
        public string HeaderTextID
        {
            get { return _headerTextID;}
        }
        
        /// <summary>
        /// The localization ID for the body text
        /// </summary>
        public string BodyTextID
        {
            get { return _bodyTextID; }
        }

        /// <summary>
        /// The localization ID's for the different button texts
        /// </summary>
        public string[] ButtonTextIDs
        {
            get { return _buttonTextIDs; }
        }
    }
}
