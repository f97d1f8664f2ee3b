/*
 * Standalone UsuarioMobileDTO with identity strings, TelefoneEmergencia and Documento, plus a
 * PermiteSelecaoPedido flag that defaults to false.
 */
namespace PrineFen.DTO
{
    public class UsuarioMobileDTO
    {
        public string CodOrganizacao { get; set; }
        public string CodEmpresa { get; set; }
        public string NomeUsuario { get; set; }
        public string LoginUsuario { get; set; }
        public string CodUsuario { get; set; }


        public string TelefoneEmergencia { get; set; }
        public string Documento { get; set; }

        public bool PermiteSelecaoPedido { get; set; }

    }
}
