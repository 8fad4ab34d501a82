namespace RentaRel.BusinessPlatform.Common.Web.Interfaces
{
    /// <summary>
    /// The saved state of an element shown by an element viewer (form, list, workflow), kept between
    /// navigation steps.
    /// </summary>
    public interface IElementState
    {
    }
}
