/*
 * Direction of a data key: input, output, template or ignored. It has the same members as KeyRole.
 */
namespace RentaRel.archITekt.Sdo.Core.Data;

public enum KeyDirection
{
  Input,
  Output,
  Template,
  Ignored
}
