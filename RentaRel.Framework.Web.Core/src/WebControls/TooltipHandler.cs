namespace RentaRel.Framework.Web.Core.WebControls
{
    /// <summary>
    /// Dostarczyciel wskaźnika do metody zwracającej zawartość do tooltipa.
    /// </summary>
    public delegate string TooltipHandler();
}
