namespace BelveTix.DTO
{
    /// <summary>
    /// The logged-in user as SessaoHelpers caches and persists it: identity, credentials, emergency
    /// phone and order-selection permission, plus two choices from the login screen (terms accepted
    /// and keep data).
    /// </summary>
    public class UsuarioDTO : BaseDTO
    {
        public string NomeUsuario { get; set; }
        public string LoginUsuario { get; set; }
        public string SenhaUsuario { get; set; }
        public string CodUsuario { get; set; }
        public string TelefoneEmergencia { get; set; }

        public bool PermiteSelecaoPedido { get; set; }
        public bool TermoUsoSelecionado { get; set; }
        public bool ManterDadosSelecionado { get; set; }
    }
}
