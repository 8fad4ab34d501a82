/*
 * Shared tab markup constants: an attribute name for a tab's index and two display values.
 */
namespace RentaRel.BusinessPlatform.Forms.Web.FormControls {

    internal static class TabHelper {
        public static class Constants {
            /// <summary>
            /// The data- prefix marks an HTML5 custom data attribute.
            /// </summary>
            public const string TabIndex = "data-index";

            public static class Display {
                public const string Block = "block";
                public const string None = "none";
            }
        }
    }
}
