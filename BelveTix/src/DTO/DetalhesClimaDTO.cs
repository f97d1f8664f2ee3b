namespace BelveTix.DTO
{
    /// <summary>
    /// Four string fields, including the measurement time HR_MEDICAO, all kept as text.
    /// </summary>
    public class DetalhesClimaDTO
    {
        public string TEM_INS { get; set; }
        public string VEN_VEL { get; set; }
        public string CHUVA { get; set; }
        public string HR_MEDICAO { get; set; }
    }
}
