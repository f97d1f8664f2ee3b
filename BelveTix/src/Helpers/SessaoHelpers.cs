/*
 * Keeps the current user in a static property and mirrors each change to a platform storage
 * service resolved through DependencyService. When no implementation is registered, the storage
 * calls are skipped.
 */
using BelveTix.Services;
using BelveTix.DTO;
using Xamarin.Forms;

namespace BelveTix.Helpers
{
    public static class SessaoHelpers
    {
        /// <summary>
        /// Resolved again on every access, not cached.
        /// </summary>
        static ISessaoHelpersAndroid Storage => DependencyService.Get<ISessaoHelpersAndroid>();

        /// <summary>
        /// Stays null until SalvarUsuario or CarregarUsuario runs. After a restart, CarregarUsuario
        /// must be called before this is read.
        /// </summary>
        public static UsuarioDTO UsuarioLogado { get; private set; }

        public static void SalvarUsuario(UsuarioDTO Usuario)
        {
            UsuarioLogado = Usuario;
            Storage?.SalvarUsuario(Usuario);
        }

        public static void CarregarUsuario()
        {
            UsuarioLogado = Storage?.CarregarUsuario();
        }

        public static void LimparSessao()
        {
            UsuarioLogado = null;
            Storage?.LimparSessao();
        }

        /// <summary>
        /// Asks storage, not UsuarioLogado, so the two can disagree. With no storage registered it
        /// returns false.
        /// </summary>
        public static bool EstaLogado()
        {
            return Storage?.EstaLogado() ?? false;
        }
    }
}
