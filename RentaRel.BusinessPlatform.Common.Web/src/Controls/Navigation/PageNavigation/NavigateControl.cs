/*
 * Describes one page control to navigate to. It is either a user control given by Path, or a
 * custom type given by TypeName together with Assembly.
 */
namespace RentaRel.BusinessPlatform.Common.Web.Controls.Navigation.PageNavigation
{
    /// <summary>
    /// Klasa stanowi obiekt nawigacyjny, reprezentujący pojedynczą kontrolkę
    /// należącą do strony.
    /// </summary>
    public class NavigateControl : BaseNavigateControl
    {
        public NavigateControl()
        {
        }

        public NavigateControl(string path) : base(path)
        {
        }

        public ControlType ControlType
        {
            get
            {
                // Path takes priority, so TypeName and Assembly are ignored whenever it is set. A
                // TypeName with a null or empty Assembly, or no values at all, throws
                // NavigationException.
                if (Path != null)
                    return ControlType.User;

                if (TypeName != null)
                {
                    if (!string.IsNullOrEmpty(Assembly))
                        return ControlType.Custom;

                    throw new NavigationException("Assembly is not specified.");
                }

                throw new NavigationException("Unknown ControlType.");
            }
        }

        public string TypeName { get; set; }

        /// <summary>
        /// Key for caching the resolved type, formed by plain concatenation of the assembly and
        /// type name.
        /// </summary>
        internal string ControlTypeID => Assembly + TypeName;

        public string Assembly { get; set; }
    }
}
