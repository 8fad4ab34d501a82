namespace RentaRel.Document.Services.Api.Generation
{
    /// <summary>
    /// Parameters of a generation; deprecated, kept for the contract (no parameter is read).
    /// </summary>
    public class GenerationParameters
    {
    }
}
