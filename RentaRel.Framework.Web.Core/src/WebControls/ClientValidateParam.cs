/*
 * Holds the settings for one client-side validation rule as a plain data object. One of fifteen
 * constructors fills it in, and callers read it back through properties. The constructors fall
 * into three groups of five. The first group shows the error on the right with fixed display
 * settings. The second group lets the caller choose location, layer and tooltip. The third group
 * takes a main-window flag and shows the error at the top. Within each group the overloads drop
 * the custom function, the range, or both. Where no message is passed, GetErrorMessage supplies
 * one. Anything an overload does not set keeps its default, so the strings stay null.
 */
namespace RentaRel.Framework.Web.Core.WebControls
{
    /// <summary>
    /// Settings for one client-side validation rule: its type, message, optional range, custom
    /// function, and where and how the error is shown.
    /// </summary>
    public class ClientValidateParam
    {
        /// <summary>
        /// Backing fields have no initializers. A string field that a constructor skips, such as
        /// m_Function in the range-only overloads, stays null, and a skipped bool stays false.
        /// </summary>
        private eUserMessagesLocation m_ErrorLocation;
        private eUserMessagesLayer m_Layer;
        private bool m_Tooltip;
        private bool m_MainWindow;
        private string m_ErrorMessage;
        private string m_Function;
        /// <summary>
        /// Range bounds are kept as strings and never parsed here, so "5" and "abc" are both stored
        /// unchanged. They are null when the argument was empty or the overload takes no range.
        /// </summary>
        private string m_MaxRange;
        private string m_MinRange;
        private eClientValidType m_Type;

        /// <summary>
        /// This is the fullest overload of the group that keeps the default display.
        /// </summary>
        public ClientValidateParam(eClientValidType a_eValidType, string a_strErrorMsg, string a_strMinRange, string a_strMaxRange, string a_strCustomFunction)
        {
            this.ObjectType = a_eValidType;
            this.ErrorMessage = a_strErrorMsg;
            // A null range argument throws here. An empty range leaves the property null rather
            // than empty.
            if (a_strMinRange.Length != 0)
            {
                this.MinRange = a_strMinRange;
            }
            if (a_strMaxRange.Length != 0)
            {
                this.MaxRange = a_strMaxRange;
            }
            // Function is stored exactly as passed, with no empty check. An empty string stays
            // empty here, while an empty range becomes null.
            this.Function = a_strCustomFunction;
            // Overloads without a main-window flag default to the error shown on the right, in the
            // document layer, with no tooltip.
            this.MainWindow = false;
            this.Tooltip = false;
            this.Layer = eUserMessagesLayer.documentLayer;
            this.ErrorLocation = eUserMessagesLocation.right;
        }

        /// <summary>
        /// Same as the overload above but without a custom function, so Function stays null.
        /// </summary>
        public ClientValidateParam(eClientValidType a_eValidType, string a_strErrorMsg, string a_strMinRange, string a_strMaxRange)
        {
            this.ObjectType = a_eValidType;
            this.ErrorMessage = a_strErrorMsg;
            if (a_strMinRange.Length != 0)
            {
                this.MinRange = a_strMinRange;
            }
            if (a_strMaxRange.Length != 0)
            {
                this.MaxRange = a_strMaxRange;
            }
            this.MainWindow = false;
            this.Tooltip = false;
            this.Layer = eUserMessagesLayer.documentLayer;
            this.ErrorLocation = eUserMessagesLocation.right;
        }

        /// <summary>
        /// This overload takes no range and reads no Length, so neither argument is checked.
        /// MinRange and MaxRange stay null.
        /// </summary>
        public ClientValidateParam(eClientValidType a_eValidType, string a_strErrorMsg, string a_strCustomFunction)
        {
            this.ObjectType = a_eValidType;
            this.ErrorMessage = a_strErrorMsg;
            this.Function = a_strCustomFunction;
            this.MainWindow = false;
            this.Tooltip = false;
            this.Layer = eUserMessagesLayer.documentLayer;
            this.ErrorLocation = eUserMessagesLocation.right;
        }

        /// <summary>
        /// The message is stored as given. A null message stays null and does not fall back to
        /// GetErrorMessage; only the overloads without a message parameter do that.
        /// </summary>
        public ClientValidateParam(eClientValidType a_eValidType, string a_strErrorMsg)
        {
            this.ObjectType = a_eValidType;
            this.ErrorMessage = a_strErrorMsg;
            this.MainWindow = false;
            this.Tooltip = false;
            this.Layer = eUserMessagesLayer.documentLayer;
            this.ErrorLocation = eUserMessagesLocation.right;
        }

        /// <summary>
        /// This is the only overload in this group that takes no message. It is one of the three
        /// constructors that call GetErrorMessage.
        /// </summary>
        public ClientValidateParam(eClientValidType a_eValidType)
        {
            this.ObjectType = a_eValidType;
            // With no message given, the default Polish text for the validation type is used.
            this.ErrorMessage = GetErrorMessage(a_eValidType);
            this.MainWindow = false;
            this.Tooltip = false;
            this.Layer = eUserMessagesLayer.documentLayer;
            this.ErrorLocation = eUserMessagesLocation.right;
        }

        public ClientValidateParam(eClientValidType a_eValidType
            , string a_strErrorMsg
            , string a_strMinRange
            , string a_strMaxRange
            , string a_strCustomFunction
            , eUserMessagesLocation a_eErrorLocation
            , eUserMessagesLayer a_Layer
            , bool a_Tooltip)
        {
            // These overloads let the caller choose the error location, the layer and the tooltip,
            // while the main window stays false.
            this.ObjectType = a_eValidType;
            this.ErrorMessage = a_strErrorMsg;
            // The same Length checks as in the other range overloads run here. A null range string
            // throws before any display setting is assigned.
            if (a_strMinRange.Length != 0)
            {
                this.MinRange = a_strMinRange;
            }
            if (a_strMaxRange.Length != 0)
            {
                this.MaxRange = a_strMaxRange;
            }
            this.Function = a_strCustomFunction;
            this.MainWindow = false;
            this.Tooltip = a_Tooltip;
            this.Layer = a_Layer;
            // ErrorLocation is taken as given, so top and right are both possible in this group.
            // The other two groups each fix one location.
            this.ErrorLocation = a_eErrorLocation;
        }

        /// <summary>
        /// This overload has caller-chosen display settings but no custom function, so Function
        /// stays null.
        /// </summary>
        public ClientValidateParam(eClientValidType a_eValidType
            , string a_strErrorMsg
            , string a_strMinRange
            , string a_strMaxRange
            , eUserMessagesLocation a_eErrorLocation
            , eUserMessagesLayer a_Layer
            , bool a_Tooltip)
        {
            this.ObjectType = a_eValidType;
            this.ErrorMessage = a_strErrorMsg;
            if (a_strMinRange.Length != 0)
            {
                this.MinRange = a_strMinRange;
            }
            if (a_strMaxRange.Length != 0)
            {
                this.MaxRange = a_strMaxRange;
            }
            this.MainWindow = false;
            this.Tooltip = a_Tooltip;
            this.Layer = a_Layer;
            this.ErrorLocation = a_eErrorLocation;
        }

        /// <summary>
        /// This overload has caller-chosen display settings and no range, so MinRange and MaxRange
        /// stay null and no Length check runs.
        /// </summary>
        public ClientValidateParam(eClientValidType a_eValidType
            , string a_strErrorMsg
            , string a_strCustomFunction
            , eUserMessagesLocation a_eErrorLocation
            , eUserMessagesLayer a_Layer
            , bool a_Tooltip)
        {
            this.ObjectType = a_eValidType;
            this.ErrorMessage = a_strErrorMsg;
            this.Function = a_strCustomFunction;
            this.MainWindow = false;
            this.Tooltip = a_Tooltip;
            this.Layer = a_Layer;
            this.ErrorLocation = a_eErrorLocation;
        }

        /// <summary>
        /// This overload takes only a message plus display settings. Range and function stay null.
        /// </summary>
        public ClientValidateParam(eClientValidType a_eValidType
            , string a_strErrorMsg
            , eUserMessagesLocation a_eErrorLocation
            , eUserMessagesLayer a_Layer
            , bool a_Tooltip)
        {
            this.ObjectType = a_eValidType;
            this.ErrorMessage = a_strErrorMsg;
            this.MainWindow = false;
            this.Tooltip = a_Tooltip;
            this.Layer = a_Layer;
            this.ErrorLocation = a_eErrorLocation;
        }

        /// <summary>
        /// The default message comes from the validation type, while location, layer and tooltip
        /// come from the caller.
        /// </summary>
        public ClientValidateParam(eClientValidType a_eValidType
            , eUserMessagesLocation a_eErrorLocation
            , eUserMessagesLayer a_Layer
            , bool a_Tooltip)
        {
            this.ObjectType = a_eValidType;
            this.ErrorMessage = GetErrorMessage(a_eValidType);
            this.MainWindow = false;
            this.Tooltip = a_Tooltip;
            this.Layer = a_Layer;
            this.ErrorLocation = a_eErrorLocation;
        }

        public ClientValidateParam(eClientValidType a_eValidType, string a_strErrorMsg, string a_strMinRange, string a_strMaxRange, string a_strCustomFunction, bool a_MainWindow)
        {
            // Overloads that take a main-window flag place the error at the top instead of on the
            // right.
            this.ObjectType = a_eValidType;
            this.ErrorMessage = a_strErrorMsg;
            if (a_strMinRange.Length != 0)
            {
                this.MinRange = a_strMinRange;
            }
            if (a_strMaxRange.Length != 0)
            {
                this.MaxRange = a_strMaxRange;
            }
            this.Function = a_strCustomFunction;
            // This group is the only one that copies the main-window argument. ErrorLocation is
            // set to top whatever the flag holds, so passing false still gives top, not right.
            this.MainWindow = a_MainWindow;
            this.Tooltip = false;
            this.Layer = eUserMessagesLayer.documentLayer;
            this.ErrorLocation = eUserMessagesLocation.top;
        }

        /// <summary>
        /// This is a main-window overload with a range but no custom function, so Function stays
        /// null.
        /// </summary>
        public ClientValidateParam(eClientValidType a_eValidType, string a_strErrorMsg, string a_strMinRange, string a_strMaxRange, bool a_MainWindow)
        {
            this.ObjectType = a_eValidType;
            this.ErrorMessage = a_strErrorMsg;
            if (a_strMinRange.Length != 0)
            {
                this.MinRange = a_strMinRange;
            }
            if (a_strMaxRange.Length != 0)
            {
                this.MaxRange = a_strMaxRange;
            }
            this.MainWindow = a_MainWindow;
            this.Tooltip = false;
            this.Layer = eUserMessagesLayer.documentLayer;
            this.ErrorLocation = eUserMessagesLocation.top;
        }

        /// <summary>
        /// This is a main-window overload with a custom function but no range. No Length check runs
        /// and the ranges stay null.
        /// </summary>
        public ClientValidateParam(eClientValidType a_eValidType, string a_strErrorMsg, string a_strCustomFunction, bool a_MainWindow)
        {
            this.ObjectType = a_eValidType;
            this.ErrorMessage = a_strErrorMsg;
            this.Function = a_strCustomFunction;
            this.MainWindow = a_MainWindow;
            this.Tooltip = false;
            this.Layer = eUserMessagesLayer.documentLayer;
            this.ErrorLocation = eUserMessagesLocation.top;
        }

        /// <summary>
        /// This is a main-window overload with only a message. Range and function stay null, and a
        /// null message is kept as null.
        /// </summary>
        public ClientValidateParam(eClientValidType a_eValidType, string a_strErrorMsg, bool a_MainWindow)
        {
            this.ObjectType = a_eValidType;
            this.ErrorMessage = a_strErrorMsg;
            this.MainWindow = a_MainWindow;
            this.Tooltip = false;
            this.Layer = eUserMessagesLayer.documentLayer;
            this.ErrorLocation = eUserMessagesLocation.top;
        }

        /// <summary>
        /// The default message for the type is combined with top placement and the caller's
        /// main-window flag.
        /// </summary>
        public ClientValidateParam(eClientValidType a_eValidType, bool a_MainWindow)
        {
            this.ObjectType = a_eValidType;
            this.ErrorMessage = GetErrorMessage(a_eValidType);
            this.MainWindow = a_MainWindow;
            this.Tooltip = false;
            this.Layer = eUserMessagesLayer.documentLayer;
            this.ErrorLocation = eUserMessagesLocation.top;
        }

        /// <summary>
        /// Every property setter stores its value with no checks. Assigning after construction
        /// overrides what the constructor chose, for example setting ErrorLocation to right on an
        /// instance built with a main-window flag.
        /// </summary>
        public eUserMessagesLocation ErrorLocation
        {
            get { return this.m_ErrorLocation; }
            set { this.m_ErrorLocation = value; }
        }

        public eUserMessagesLayer Layer
        {
            get { return this.m_Layer; }
            set { this.m_Layer = value; }
        }

        public bool Tooltip
        {
            get { return this.m_Tooltip; }
            set { this.m_Tooltip = value; }
        }

        public bool MainWindow
        {
            get { return this.m_MainWindow; }
            set { this.m_MainWindow = value; }
        }

        public string ErrorMessage
        {
            get { return this.m_ErrorMessage; }
            set { this.m_ErrorMessage = value; }
        }

        public string Function
        {
            get { return this.m_Function; }
            set { this.m_Function = value; }
        }

        /// <summary>
        /// Assigning through the property skips the constructors' empty check, so an empty string
        /// can be stored here even though the constructors turn it into null.
        /// </summary>
        public string MaxRange
        {
            get { return this.m_MaxRange; }
            set { this.m_MaxRange = value; }
        }

        public string MinRange
        {
            get { return this.m_MinRange; }
            set { this.m_MinRange = value; }
        }

        /// <summary>
        /// ObjectType is backed by m_Type. The default message is derived from it only once, in a
        /// constructor. Changing ObjectType later does not refresh ErrorMessage.
        /// </summary>
        public eClientValidType ObjectType
        {
            get { return this.m_Type; }
            set { this.m_Type = value; }
        }

        /// <summary>
        /// Default Polish messages, written without diacritics. Both range-count types share one
        /// text, and any unlisted type gets a generic message.
        /// </summary>
        private static string GetErrorMessage(eClientValidType a_eValidType)
        {
            // The three constructors without a message parameter call this method, and its result
            // is copied into ErrorMessage once.
            switch (a_eValidType)
            {
                case eClientValidType.isNotNull: return "Pole nie moze byc puste";
                case eClientValidType.isInteger: return "Prosze podac prawidlowa liczba calkowita";
                case eClientValidType.isDecimal: return "Prosze podac prawidlowa liczba";
                case eClientValidType.rangeValue: return "wartosc nie miesci sie w dozwolonym zakresie";
                case eClientValidType.rangeLength: return "dlugosc wprowadzonego tekstu nie miesci sie w dozwolonym zakresie";
                case eClientValidType.isDate: return "Prosze podac prawidlowa date";
                case eClientValidType.isChecked: return "Prosze zaznaczyc ta opcje";
                case eClientValidType.isSelected: return "Prosze wybrac";
                case eClientValidType.rangeChecked: return "Prosze zaznaczyc odpowiednia ilosc opcji";
                case eClientValidType.rangeSelected: return "Prosze zaznaczyc odpowiednia ilosc opcji";
                // The default branch catches any enum member not listed above and any integer cast
                // to the enum, so the method never returns null.
                default:
                    return "Wypelnij poprawnie pole";
            }
        }
    }
}
