/*
 * Metadata of a stored file: path, name and type, an opaque storage id, and creator and modifier
 * ids.
 */
namespace RentaRel.archITekt.Sdo.Core.Services;

public interface IFileInfo
{
  string Path { get; }

  string Name { get; }

  string Type { get; }

  object StorageId { get; }

  string CreatorId { get; }

  string ModifierId { get; }
}
