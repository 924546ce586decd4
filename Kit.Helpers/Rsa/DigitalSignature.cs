/*
 * Holds an RSA key pair as XML strings and uses it to make and check RSA PKCS#1 v1.5 signatures
 * over SHA-256 hashes. Keys come from AssignKey or AssignNewKey, one of which must run first:
 * SignData loads the private key and VerifySignature loads the public key. Every call builds a new
 * provider of the configured size and loads the key into it. String input is encoded as UTF-8, so
 * the signer and the checker must use identical text.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Kit.Helpers.Rsa
{
    /// <summary>
    /// Класс RSA для подписания данных
    /// </summary>
    public class DigitalSignature
    {
        string _publicKey;
        string _privateKey;
        /// <summary>
        /// Size in bits for the providers; once an XML key is loaded, that key's own size is what
        /// counts.
        /// </summary>
        int _dwKeySize;

        public string PublicKey
        {
            get { return _publicKey; }
        }
        public string PrivateKey
        {
            get { return _privateKey; }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="dwKeySize">Размер ключей RSA</param>
        public DigitalSignature(int dwKeySize)
        {
            _dwKeySize = dwKeySize;
        }

        /// <summary>
        /// Установить ключ для работы с данными
        /// </summary>
        /// <param name="publicKey"></param>
        /// <param name="privateKey"></param>
        public void AssignKey(string publicKey, string privateKey)
        {
            // Nothing checks that the two keys form a pair; either may be null if only one
            // operation is needed.
            _publicKey = publicKey;
            _privateKey = privateKey;
        }

        /// <summary>
        /// Установить новый ключ
        /// </summary>
        public void AssignNewKey()
        {
            using (var rsaProvider = new RSACryptoServiceProvider(_dwKeySize))
            {
                // Keeps the generated pair out of the machine's key container, so it exists only
                // in the two strings.
                rsaProvider.PersistKeyInCsp = false;
                _publicKey = rsaProvider.ToXmlString(false);
                // ToXmlString(true) adds the private parameters, so PrivateKey holds the whole
                // pair while PublicKey has only the modulus and exponent.
                _privateKey = rsaProvider.ToXmlString(true);
            }
        }

        /// <summary>
        /// Подписать данные
        /// </summary>
        /// <param name="data">Данные для подписывания</param>
        /// <returns></returns>
        public byte[] SignData(string data)
        {
            return SignData(Encoding.UTF8.GetBytes(data));
        }

        /// <summary>
        /// Подписать данные
        /// </summary>
        /// <param name="data">Данные для подписывания</param>
        /// <returns></returns>
        public byte[] SignData(byte[] data)
        {
            byte[] signedData;

            using (var rsaProvider = new RSACryptoServiceProvider(_dwKeySize))
            {
                byte[] signedDataHash;
                using (var sha256Hash = SHA256.Create())
                {
                    // The formatter signs a ready hash, so the data is hashed here with the same
                    // algorithm that is named below.
                    signedDataHash = sha256Hash.ComputeHash(data);
                }
                rsaProvider.PersistKeyInCsp = false;
                rsaProvider.FromXmlString(_privateKey);
                var rsaFormatter = new RSAPKCS1SignatureFormatter(rsaProvider);
                rsaFormatter.SetHashAlgorithm("SHA256");
                signedData = rsaFormatter.CreateSignature(signedDataHash);
            }
            return signedData;
        }

        /// <summary>
        /// Проверить данные
        /// </summary>
        /// <param name="data">Данные</param>
        /// <param name="signature">Подпись</param>
        /// <returns>Результат проверки</returns>
        public bool VerifySignature(string data, byte[] signature)
        {
            return VerifySignature(Encoding.UTF8.GetBytes(data), signature);
        }

        /// <summary>
        /// Проверить данные
        /// </summary>
        /// <param name="data">Данные</param>
        /// <param name="signature">Подпись</param>
        /// <returns>Результат проверки</returns>
        public bool VerifySignature(byte[] data, byte[] signature)
        {
            bool result;

            using (var rsaProvider = new RSACryptoServiceProvider(_dwKeySize))
            {
                byte[] dataHash;
                using (var sha256Hash = SHA256.Create())
                {
                    dataHash = sha256Hash.ComputeHash(data);
                }
                rsaProvider.FromXmlString(_publicKey);
                var rsaDeformatter = new RSAPKCS1SignatureDeformatter(rsaProvider);
                rsaDeformatter.SetHashAlgorithm("SHA256");
                // Hashes exactly as SignData does, so a true result needs the same bytes and the
                // public half of the signing key.
                result = rsaDeformatter.VerifySignature(dataHash, signature);
            }
            return result;
        }
    }
}
