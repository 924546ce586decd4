/*
 * Tests SignService, which signs and verifies streams with a PEM private key, a PEM certificate
 * and a password, and the XML-key DigitalSignature class. MakeKeys creates a fresh 2048-bit RSA
 * key and a self-signed certificate valid from a day before to a day after the current time, and
 * exports the key both as plain and as password-encrypted PKCS#8 PEM. Verify rewinds the signature
 * stream before checking it.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Kit.Helpers.Rsa;
using Kit.Sign;

namespace Kit.Tests;

public class SignTests
{
    private static (string privatePem, string encryptedPem, string certificatePem) MakeKeys(string password)
    {
        using var rsa = RSA.Create(2048);
        var request = new CertificateRequest("CN=kit-test", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        using var certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
        // Encrypts with AES-256-CBC, using SHA-256 for key derivation with 1000 iterations.
        var encrypted = rsa.ExportEncryptedPkcs8PrivateKeyPem(password, new PbeParameters(PbeEncryptionAlgorithm.Aes256Cbc, HashAlgorithmName.SHA256, 1000));
        return (rsa.ExportPkcs8PrivateKeyPem(), encrypted, certificate.ExportCertificatePem());
    }

    private static bool Verify(ISignService service, string data, Stream signature)
    {
        // Sign leaves the position at the end of the stream, so it is reset before the signature
        // is read.
        signature.Position = 0;
        service.Verify(new MemoryStream(Encoding.UTF8.GetBytes(data)), signature, out var isValid);
        return isValid;
    }

    [Fact]
    public void SignedStreamVerifiesAgainstTheCertificate_PlainAndEncryptedKey()
    {
        var keys = MakeKeys("secret");
        // The plain key with an empty password and the encrypted key with its password must behave
        // alike.
        foreach (var (key, password) in new[] { (keys.privatePem, ""), (keys.encryptedPem, "secret") })
        {
            ISignService service = new SignService(key, keys.certificatePem, password);
            var signature = new MemoryStream();
            service.Sign(new MemoryStream(Encoding.UTF8.GetBytes("payload")), signature);

            Assert.True(Verify(service, "payload", signature));
            // A single changed character in the data makes the same signature fail.
            Assert.False(Verify(service, "payload!", signature));
        }
    }

    [Fact]
    public void MissingKeysRaiseInsteadOfGivingFalse()
    {
        var keys = MakeKeys("secret");
        var verifyOnly = new SignService("", keys.certificatePem, "");
        // Without a private key, Sign throws InvalidOperationException. Without a certificate,
        // Verify throws instead of reporting false.
        Assert.Throws<InvalidOperationException>(() => verifyOnly.Sign(new MemoryStream(new byte[] { 1 }), new MemoryStream()));

        var signOnly = new SignService(keys.privatePem, "", "");
        Assert.Throws<InvalidOperationException>(() => Verify(signOnly, "payload", new MemoryStream()));
    }

    [Fact]
    public void WrongPasswordForAnEncryptedKeyFails()
    {
        var keys = MakeKeys("secret");
        var service = new SignService(keys.encryptedPem, keys.certificatePem, "other");
        // A wrong password surfaces as a CryptographicException or one of its subclasses when
        // signing.
        Assert.ThrowsAny<CryptographicException>(() => service.Sign(new MemoryStream(new byte[] { 1 }), new MemoryStream()));
    }

    [Fact]
    public void DigitalSignature_NewKeySignsAndOnlyTheSameTextVerifies()
    {
        var signer = new DigitalSignature(1024);
        signer.AssignNewKey();
        var signature = signer.SignData("текст");

        var checker = new DigitalSignature(1024);
        // The checker gets only the public key and a null private part, which is enough for
        // VerifySignature.
        checker.AssignKey(signer.PublicKey, null!);
        Assert.True(checker.VerifySignature("текст", signature));
        Assert.False(checker.VerifySignature("текст.", signature));
        // PublicKey is in RSA XML key form and leaves out D, the private exponent.
        Assert.DoesNotContain("<D>", signer.PublicKey);
    }
}
