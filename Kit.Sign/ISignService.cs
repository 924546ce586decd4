/*
 * Contract for signing a data stream into a signature stream and checking a signature stream
 * against data.
 */
using System.IO;

using System.Reflection;

namespace Kit.Sign
{
    [Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = true)]
    public interface ISignService
    {
        void Sign(Stream dataStream, Stream signatureStream);
        void Verify(Stream dataStream, Stream signatureStream, out bool isValid);
    }
}
