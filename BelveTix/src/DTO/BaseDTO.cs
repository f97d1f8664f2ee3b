/*
 * Shared base that adds organization and company codes to the DTOs derived from it.
 */
namespace BelveTix.DTO
{
    public class BaseDTO
    {
        public string CodOrganizacao { get; set; }
        public string CodEmpresa { get; set; }
    }
}
