/*
 * Lists four symmetric ciphers numbered from one, so the default value zero matches none of them.
 */
namespace RentaRel.Framework.Mvc.Security
{
    public enum EncryptionAlgorithm
    {
        Des = 1,
        Rc2 = 2,
        Rijndael = 3,
        TripleDes = 4
    }
}
