namespace BelveTix.DTO
{
    /// <summary>
    /// Four plain string fields; LATITUDE and LONGITUDE hold coordinates as text, not numbers.
    /// </summary>
    public class ClimaDTO
    {
        public string CODIGO { get; set; }
        public string DC_NOME { get; set; }
        public string LATITUDE { get; set; }
        public string LONGITUDE { get; set; }
    }
}
