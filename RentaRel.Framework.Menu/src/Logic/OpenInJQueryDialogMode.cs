/*
 * Options for opening a menu target in a jQuery UI dialog. They add dialog flags, a title,
 * callback names, buttons and extra attributes on top of the inherited window size.
 */
using System.Collections.Generic;

namespace RentaRel.Framework.Menu.Logic
{
    public class OpenInJQueryDialogMode : OpenInNewWindowMode
    {
        public bool Resizable { get; set; }

        public bool Modal { get; set; }

        public bool Draggable { get; set; }

        public string Title { get; set; }

        public string OpenFunction { get; set; }

        public string CloseFunction { get; set; }

        public List<IButton> Buttons { get; set; }

        public Dictionary<string, string> CustomAttributes { get; set; }

        /// <summary>
        /// Starts Buttons and CustomAttributes as empty collections rather than null, so entries
        /// can be added at once.
        /// </summary>
        public OpenInJQueryDialogMode()
        {
            Buttons = new List<IButton>();
            CustomAttributes = new Dictionary<string, string>();
        }
    }
}
