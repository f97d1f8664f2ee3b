/*
 * Checks that an AcessoDTO carrying a nested list of EntregadorLoja survives a BinaryFormatter
 * round trip, which requires both types to be serializable.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using PrineFen.DTO;
using Xunit;

namespace BelveTix.Tests
{
    /// <summary>The web service's contracts (PrineFen.DTO).</summary>
    public class ContratosTests
    {
        [Fact]
        public void AnAccessWithTheStoresCouriersSurvivesBinarySerialization()
        {
            var acesso = new AcessoDTO { CodOrganizacao = "7", EntregadorLoja = new List<EntregadorLoja> { new EntregadorLoja { NomeColaborador = "Bruno", Latitude = "-23.55" } } };
            var formatador = new BinaryFormatter();
            using var memoria = new MemoryStream();

            formatador.Serialize(memoria, acesso);
            // Rewinds the stream, because Serialize leaves it at the end and Deserialize reads
            // from the current position.
            memoria.Position = 0;

            Assert.Equal("Bruno", ((AcessoDTO)formatador.Deserialize(memoria)).EntregadorLoja[0].NomeColaborador);
        }
    }
}
