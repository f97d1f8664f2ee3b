/*
 * Encrypts and decrypts strings and computes a fixed HMAC value, all derived from the static
 * FraseSegura phrase. Both directions MD5-hash that phrase into a TripleDES key, so text from
 * Criptografar only decrypts while the phrase stays the same. Criptografar returns Base64
 * ciphertext, which is what Descriptografar expects as input. GenerateHMCAKey256 returns lowercase
 * hex, or null on any error.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace DalveZo
{

    /// <summary>
    /// CLASSE SECURITY
    /// 
    /// FUNÇÕES CONTIDAS:
    /// 
    /// CRIPTOGRAFAR CONTEÚDO
    /// DESCRIPTOGRAFAR CONTEÚDO
    /// </summary>

    public class Security
    {

        /// <summary>
        /// FUNÇÃO CRIPTOGRAFAR
        /// </summary>

        public string Criptografar(string Message)
        {

            try
            {

                return new SecurityInternal().CriptografarInternal(Message);

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// FUNÇÃO DESCRIPTOGRAFAR
        /// </summary>

        public string Descriptografar(string Message)
        {

            try
            {

                return new SecurityInternal().DescriptografarInternal(Message);

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        public string GenerateHMCAKey256()
        {

            try
            {

                return new SecurityInternal().GenerateHMCAKey256Internal();

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

    }

    internal class SecurityInternal
    {

        /// <summary>
        /// This phrase is the only key material. Changing it makes earlier ciphertext undecryptable
        /// and changes the HMAC output.
        /// </summary>
        private static string FraseSegura = "<SECRET_PHRASE>";

        internal string CriptografarInternal(string Message)
        {

            Byte[] Results;

            UTF8Encoding UTF8 = new UTF8Encoding();
            MD5CryptoServiceProvider HashProvider = new MD5CryptoServiceProvider();

            // MD5 yields 16 bytes, which TripleDES accepts as a two-part 16-byte key.
            byte[] TDESKey = HashProvider.ComputeHash(UTF8.GetBytes(FraseSegura));

            TripleDESCryptoServiceProvider TDESAlgorithm = new TripleDESCryptoServiceProvider();

            TDESAlgorithm.Key = TDESKey;
            // ECB uses no IV, so the same plaintext always yields the same Base64 text. Decryption
            // must use the same mode and padding.
            TDESAlgorithm.Mode = CipherMode.ECB;
            TDESAlgorithm.Padding = PaddingMode.PKCS7;

            // A null Message makes GetBytes throw ArgumentNullException, which passes through the
            // public wrapper.
            byte[] DataToEncrypt = UTF8.GetBytes(Message);

            try
            {
                ICryptoTransform Encryptor = TDESAlgorithm.CreateEncryptor();
                // PKCS7 always pads up to the next 8-byte block: 5 input bytes become 8, and 8
                // bytes become 16, which is 24 Base64 characters.
                Results = Encryptor.TransformFinalBlock(DataToEncrypt, 0, DataToEncrypt.Length);
            }
            finally
            {
                // The finally block releases both providers whether or not the transform throws.
                TDESAlgorithm.Clear();
                HashProvider.Clear();
            }

            return Convert.ToBase64String(Results);

        }

        internal string DescriptografarInternal(string Message)
        {

            Byte[] Results;

            UTF8Encoding UTF8 = new UTF8Encoding();

            MD5CryptoServiceProvider HashProvider = new MD5CryptoServiceProvider();

            byte[] TDESKey = HashProvider.ComputeHash(UTF8.GetBytes(FraseSegura));

            TripleDESCryptoServiceProvider TDESAlgorithm = new TripleDESCryptoServiceProvider();

            TDESAlgorithm.Key = TDESKey;
            TDESAlgorithm.Mode = CipherMode.ECB;
            TDESAlgorithm.Padding = PaddingMode.PKCS7;

            // Invalid Base64 throws FormatException here, before the try block.
            byte[] DataToDecrypt = Convert.FromBase64String(Message);

            try
            {
                ICryptoTransform Decryptor = TDESAlgorithm.CreateDecryptor();
                // With a different key or altered data, this call typically throws
                // CryptographicException when it strips the padding.
                Results = Decryptor.TransformFinalBlock(DataToDecrypt, 0, DataToDecrypt.Length);
            }
            finally
            {
                TDESAlgorithm.Clear();
                HashProvider.Clear();
            }

            // Decoding as UTF-8 matches the encoding used when encrypting.
            return UTF8.GetString(Results);

        }

        /// <summary>
        /// Both the key (the ASCII bytes of the phrase) and the message are fixed, so the result is
        /// always the same. The 32 HMAC bytes become 64 lowercase hex characters once
        /// BitConverter's dashes are removed.
        /// </summary>
        internal string GenerateHMCAKey256Internal()
        {

            try
            {

                string Retorno = null;

                ASCIIEncoding ASCII = new ASCIIEncoding();

                // ASCIIEncoding turns any non-ASCII character into '?', both here and in the key
                // bytes below.
                byte[] Key = ASCII.GetBytes("Evrolin");

                using (var Hmac = new HMACSHA256(ASCII.GetBytes(FraseSegura)))
                {
                    Retorno = BitConverter.ToString(Hmac.ComputeHash(Key)).Replace("-", "").ToLower();
                }

                return Retorno;

            }
            catch (Exception)
            {
                return null;
            }

        }

    }

}
