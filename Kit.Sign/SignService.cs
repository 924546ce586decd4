/*
 * Public entry point that passes every call to one SignServicePrivate, which is built from the
 * constructor's key strings, so signing and checking share the same stored keys and settings.
 */
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

using System.Reflection;
namespace Kit.Sign
{
    [Obfuscation(Exclude = true, ApplyToMembers = false, StripAfterObfuscation = true)]
    public class SignService : ISignService
    {
        private SignServicePrivate _service;

        public SignService(string privateKeyString,
                            string publicKeyString,
                            string password)
        {
            _service = new SignServicePrivate(privateKeyString, publicKeyString, password);
        }

        public void Sign(Stream dataStream, Stream signatureStream)
            => _service.Sign(dataStream, signatureStream);


        /// <summary>
        /// The result comes back through isValid. Missing keys or unreadable signature text raise
        /// exceptions rather than yielding false.
        /// </summary>
        public void Verify(Stream dataStream, Stream signatureStream, out bool isValid)
        {
            isValid = _service.Verify(dataStream, signatureStream);
        }
    }
}
