/*
 * Checks that Security's encryption round-trips text and that its HMAC key generator returns one
 * fixed lowercase hex key.
 */
using System.Text.RegularExpressions;
using DalveZo;
using Xunit;

namespace DalveZo.Tests
{
    public class SecurityTests
    {
        [Fact]
        public void CriptografarThenDescriptografarGivesTheTextBack()
        {
            var security = new Security();
            // The en dash and accented letter make the round trip cover multibyte characters.
            var cifrado = security.Criptografar("Pedido 42 – João");

            Assert.NotEqual("Pedido 42 – João", cifrado);
            Assert.Equal("Pedido 42 – João", security.Descriptografar(cifrado));
        }

        [Fact]
        public void GenerateHMCAKey256GivesTheSame64HexCharactersEachTime()
        {
            var chave = new Security().GenerateHMCAKey256();

            // 64 hex digits are 32 bytes, and equality across two instances shows the key does not
            // vary.
            Assert.Matches(new Regex("^[0-9a-f]{64}$"), chave);
            Assert.Equal(chave, new Security().GenerateHMCAKey256());
        }
    }
}
