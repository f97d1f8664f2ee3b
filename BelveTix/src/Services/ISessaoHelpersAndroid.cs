using BelveTix.DTO;
namespace BelveTix.Services
{
    /// <summary>
    /// Platform storage contract behind SessaoHelpers for saving, loading and clearing the user
    /// session.
    /// </summary>
    public interface ISessaoHelpersAndroid
    {
        void SalvarUsuario(UsuarioDTO Usuario);
        UsuarioDTO CarregarUsuario();
        void LimparSessao();
        bool EstaLogado();
    }
}
