namespace RentaRel.Framework.UserMessages.MessageContainer
{
  /// <summary>
  /// Hands out the container of the current unit of work, creating it on first use.
  /// </summary>
  public interface IMessageCodeContainerLoader
  {
    MessageCodeContainer RetrieveMessageCodeContainer();
  }
}
