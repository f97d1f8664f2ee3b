namespace BelveTix.DTO
{
    /// <summary>
    /// Body of LocalizacaoEntregador: the courier's access fields and position, as invariant-culture strings.
    /// </summary>
    public class LocalizacaoDTO : AcessoDTO
    {
        public string Latitude { get; set; }
        public string Longitude { get; set; }
    }
}
