/*
 * Pairs a NomeBairro string with an integer Quantidade, both as plain auto-properties.
 */
namespace PrineFen.DTO
{
    public class BairrosDTO
    {
        public int Quantidade { get; set; }
        public string NomeBairro { get; set; }
    }
}
