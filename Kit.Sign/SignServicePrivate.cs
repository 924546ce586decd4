/*
 * Holds the PEM private key, the certificate text and the password, and rebuilds an RSA key from
 * them on every Sign or Verify call, disposing it afterwards. Sign reads the whole data stream,
 * signs it with SHA-256 and PKCS#1 v1.5 padding, and writes the signature as Base64 text. Verify
 * decodes that text and checks it against the certificate's RSA public key. Either key string may
 * be empty, and then only the operation that needs it fails.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Generic;
using System.Security.Principal;

namespace Kit.Sign
{
    internal class SignServicePrivate
    {
        private string _privateKeyString;
        private string _publicKeyString;
        private string _password;
        private readonly HashAlgorithmName _hashAlgorithmName;
        private readonly RSASignaturePadding _signaturePadding;
        public SignServicePrivate(string privateKeyString,
                                    string publicKeyString,
                                    string password)
        {
            _privateKeyString = privateKeyString;
            _publicKeyString = publicKeyString;
            _password = password;
            _hashAlgorithmName = HashAlgorithmName.SHA256;
            _signaturePadding = RSASignaturePadding.Pkcs1;
        }
        private ReadOnlySpan<byte> GetPrivateKey()
        {
            // Splitting on hyphens drops the armour lines. For "-----BEGIN PRIVATE
            // KEY-----\n<body>\n-----END PRIVATE KEY-----" the pieces are the BEGIN label, the
            // body and the END label, so index 1 is the Base64 body. The decoder skips its line
            // breaks.
            return Convert.FromBase64String(_privateKeyString.Split("-", StringSplitOptions.RemoveEmptyEntries)[1]);
        }

        private ReadOnlySpan<byte> GetPublicKey()
        {
            // The whole certificate string is passed as raw UTF-8 bytes, and X509Certificate2
            // parses them.
            return Encoding.UTF8.GetBytes(_publicKeyString);
        }

        private RSA ImportPrivate(RSA rsa)
        {
            if (_privateKeyString == null || _privateKeyString.Length == 0) throw new InvalidOperationException("ImportPrivate is unavailable");
            // A password that is null, empty or only whitespace counts as none, so the key is then
            // read as unencrypted PKCS#8.
            if (!string.IsNullOrWhiteSpace(_password))
                rsa.ImportEncryptedPkcs8PrivateKey(_password, GetPrivateKey(), out _);
            else
                rsa.ImportPkcs8PrivateKey(GetPrivateKey(), out _);
            return rsa;
        }

        public void Sign(Stream dataStream, Stream signatureStream)
        {
            if (_privateKeyString == null || _privateKeyString.Length == 0) throw new InvalidOperationException("Sign is unavailable");
            using (RSA rsa = ImportPrivate(RSA.Create()))
            {
                WriteSignatureBytes(signatureStream, rsa.SignData(ReadAllBytes(dataStream), _hashAlgorithmName, _signaturePadding));
            }
        }

        public bool Verify(Stream dataStream, Stream signatureStream)
        {
            if (_publicKeyString == null || _publicKeyString.Length == 0) throw new InvalidOperationException("Verify is unavailable");
            using (X509Certificate2 cert = new X509Certificate2(GetPublicKey()))
            using (RSA rsa = cert.GetRSAPublicKey())
            {
                return rsa.VerifyData(ReadAllBytes(dataStream), ReadSignatureBytes(signatureStream), _hashAlgorithmName, _signaturePadding);
            }
        }

        private void WriteSignatureBytes(Stream signatureStream, byte[] signatureBytes)
        {
            signatureStream.Write(Encoding.UTF8.GetBytes(Convert.ToBase64String(signatureBytes)));
        }

        private byte[] ReadSignatureBytes(Stream signatureStream)
        {
            var originalPosition = 0L;
            if (signatureStream.CanSeek)
            {
                originalPosition = signatureStream.Position;
            }
            var signatureString = string.Empty;
            // leaveOpen keeps the caller's stream usable after the reader is disposed. Afterwards
            // the position is restored only when the stream can seek.
            using (TextReader reader = new StreamReader(signatureStream, leaveOpen: true))
            {
                signatureString = reader.ReadToEnd();
            }
            if (signatureStream.CanSeek)
            {
                signatureStream.Position = originalPosition;
            }
            return Convert.FromBase64String(signatureString);
        }

        private static byte[] ReadAllBytes(Stream instream)
        {
            // MemoryStream.ToArray copies the whole buffer whatever its Position is. Other streams
            // are copied from their current position to the end.
            if (instream is MemoryStream memoryInput) return memoryInput.ToArray();
            using (var memoryStream = new MemoryStream())
            {
                instream.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }
        }
    }
}
