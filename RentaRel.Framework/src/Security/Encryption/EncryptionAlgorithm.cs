/*
 * Encryption algorithm choices numbered 1 to 4, marked obsolete.
 */
using System;
using System.Security.Cryptography;

namespace RentaRel.Framework.Security.Encryption {
	[Obsolete("nieużywany")]
	public enum EncryptionAlgorithm { Des = 0x1, Rc2 = 2, Rijndael = 3, TripleDes = 4 }
}
