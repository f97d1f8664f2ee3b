/*
 * Nests Rootobject inside an otherwise empty AzureDTO; it holds an int Status, plus Msg, Cep, Lat
 * and Lng as strings.
 */
namespace PrineFen.DTO
{
    public class AzureDTO
    {
        public class Rootobject
        {
            public int Status { get; set; }
            public string Msg { get; set; }
            public string Cep { get; set; }
            public string Lat { get; set; }
            public string Lng { get; set; }
        }
    }
}
