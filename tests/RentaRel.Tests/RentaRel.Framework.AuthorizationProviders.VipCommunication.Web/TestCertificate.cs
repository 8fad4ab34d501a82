/*
 * Each instance makes a fresh 2048-bit RSA key and builds a self-signed certificate from nested
 * Tlv calls. The to-be-signed part is signed with SHA-256 using that key. Certificate and key are
 * then packed into a password-protected PKCS12 through reflection on Mono.Security's PKCS12 type.
 * The class offers a certificate-only view and a key-bearing X509Certificate2 view, and it can
 * write either form to a file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace RentaRel.Tests.VipCommunication
{
  /// <summary>
  /// A self-signed RSA certificate made for a test: the DER certificate is built here and signed
  /// with the new key; the .pfx (key and certificate) comes from Mono.Security's PKCS12, since
  /// Mono has neither CertificateRequest nor a settable PrivateKey.
  /// </summary>
  public sealed class TestCertificate
  {
    /// <summary>
    /// Used both to build the .pfx and to open it in PrivateCertificate.
    /// </summary>
    public const string PASSWORD = "test-pwd";

    public RSACryptoServiceProvider Key { get; }
    public byte[] Der { get; }
    public byte[] Pfx { get; }

    public TestCertificate(string a_commonName)
    {
      Key = new RSACryptoServiceProvider(2048);
      Der = BuildDer(a_commonName, Key);
      Pfx = MonoPfx(Der, Key);
    }

    /// <summary>
    /// Each read builds a new X509Certificate2 from the stored bytes.
    /// </summary>
    public X509Certificate2 PublicCertificate => new X509Certificate2(Der);

    public X509Certificate2 PrivateCertificate => new X509Certificate2(Pfx, PASSWORD);

    public string WriteCer(string a_dir, string a_name)
    {
      string path = Path.Combine(a_dir, a_name);
      File.WriteAllBytes(path, Der);
      return path;
    }

    public string WritePfx(string a_dir, string a_name)
    {
      string path = Path.Combine(a_dir, a_name);
      File.WriteAllBytes(path, Pfx);
      return path;
    }

    #region DER
    private static byte[] BuildDer(string a_commonName, RSA a_key)
    {
      // Only the public parameters are needed, since the key goes into the certificate body.
      RSAParameters p = a_key.ExportParameters(false);
      byte[] sha256Rsa = Tlv(0x30, Tlv(0x06, new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x0B }), new byte[] { 0x05, 0x00 });
      byte[] name = Tlv(0x30, Tlv(0x31, Tlv(0x30, Tlv(0x06, new byte[] { 0x55, 0x04, 0x03 }), Tlv(0x0C, Encoding.UTF8.GetBytes(a_commonName)))));
      // Valid from a day ago to thirty days ahead, so a certificate made now is already valid.
      byte[] validity = Tlv(0x30, UtcTime(DateTime.UtcNow.AddDays(-1)), UtcTime(DateTime.UtcNow.AddDays(30)));
      byte[] publicKey = Tlv(0x30,
                             Tlv(0x30, Tlv(0x06, new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x01 }), new byte[] { 0x05, 0x00 }),
                             Tlv(0x03, new byte[] { 0 }, Tlv(0x30, Integer(p.Modulus), Integer(p.Exponent))));
      // The same name appears twice, as issuer and as subject, which makes the certificate
      // self-signed. The serial number comes from the tick count with its top bit cleared.
      byte[] tbs = Tlv(0x30, Integer(BitConverter.GetBytes(Environment.TickCount & 0x7FFFFFFF)), sha256Rsa, name, validity, name, publicKey);
      // Signs exactly the bytes of the to-be-signed part that are then embedded, so the signature
      // matches.
      byte[] signature = ((RSACryptoServiceProvider)a_key).SignData(tbs, "SHA256");
      return Tlv(0x30, tbs, sha256Rsa, Tlv(0x03, new byte[] { 0 }, signature));
    }

    /// <summary>
    /// Takes a UTC time and writes a two-digit year with a trailing Z.
    /// </summary>
    private static byte[] UtcTime(DateTime a_time) => Tlv(0x17, Encoding.ASCII.GetBytes(a_time.ToString("yyMMddHHmmss") + "Z"));

    /// <summary>
    /// Worked example: a modulus whose first byte is 0xC3 gets a leading zero byte, growing from
    /// 256 to 257 bytes, so the integer reads as positive.
    /// </summary>
    private static byte[] Integer(byte[] a_value)
    {
      if((a_value[0] & 0x80) != 0)
      {
        byte[] padded = new byte[a_value.Length + 1];
        Array.Copy(a_value, 0, padded, 1, a_value.Length);
        a_value = padded;
      }
      return Tlv(0x02, a_value);
    }

    /// <summary>
    /// Worked example: a 100-byte body gets one length byte. A 200-byte body gets 0x81 and then
    /// 200. A 300-byte body gets 0x82, 0x01 and 0x2C, the length in two bytes with the high byte
    /// first.
    /// </summary>
    private static byte[] Tlv(byte a_tag, params byte[][] a_parts)
    {
      var body = new List<byte>();
      foreach(byte[] part in a_parts)
      {
        body.AddRange(part);
      }
      var result = new List<byte> { a_tag };
      if(body.Count < 0x80)
      {
        result.Add((byte)body.Count);
      }
      else if(body.Count < 0x100)
      {
        result.Add(0x81);
        result.Add((byte)body.Count);
      }
      else
      {
        result.Add(0x82);
        result.Add((byte)(body.Count >> 8));
        result.Add((byte)body.Count);
      }
      result.AddRange(body);
      return result.ToArray();
    }
    #endregion

    #region PFX
    private static byte[] MonoPfx(byte[] a_der, RSA a_key)
    {
      // Loaded by its full name. Assembly.Load throws if the assembly is missing, and the GetType
      // calls with true throw if a type is missing.
      Assembly monoSecurity = Assembly.Load("Mono.Security, Version=4.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756");
      Type pkcs12Type = monoSecurity.GetType("Mono.Security.X509.PKCS12", true);
      Type certificateType = monoSecurity.GetType("Mono.Security.X509.X509Certificate", true);
      object pkcs12 = Activator.CreateInstance(pkcs12Type);
      // The password is set before anything is added to the container.
      pkcs12Type.GetProperty("Password").SetValue(pkcs12, PASSWORD);
      // The DER bytes become a Mono X509Certificate, which is the type the AddCertificate overload
      // expects.
      pkcs12Type.GetMethod("AddCertificate", new[] { certificateType }).Invoke(pkcs12, new[] { Activator.CreateInstance(certificateType, a_der) });
      pkcs12Type.GetMethod("AddPkcs8ShroudedKeyBag", new[] { typeof(AsymmetricAlgorithm) }).Invoke(pkcs12, new object[] { a_key });
      // GetBytes returns the encoded .pfx holding both the certificate and the key.
      return (byte[])pkcs12Type.GetMethod("GetBytes", Type.EmptyTypes).Invoke(pkcs12, null);
    }

    #endregion
  }
}
