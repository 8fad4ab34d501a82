namespace RentaRel.Framework.Serialization.PlugIns.API
{
    /// <summary>
    /// a common IPlugIn interface. Any IPlugIn should define non-default constructor "Xxx(IExtensionContainer a_plugInRepository)" and not static variables (use TheadStatic instead)
    /// </summary>
    public interface IPlugIn
    {
        /// <summary>
        /// Called with the extension container before the plug-in is used. Per the interface note,
        /// state should be thread-static rather than static.
        /// </summary>
        void Init(IExtensionContainer a_extensionContainer);
    }
}
