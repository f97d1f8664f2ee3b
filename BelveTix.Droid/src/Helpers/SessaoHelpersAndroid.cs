/*
 * Stores the signed-in user in a private preferences file named "Sessao", under a single key.
 * Saving overwrites the earlier value, and loading returns null when nothing was saved. Clearing
 * removes the key, and the signed-in check only tests whether that key exists.
 */
using Android.App;
using Android.Content;
using BelveTix.DTO;
using BelveTix.Services;
using Newtonsoft.Json;

namespace BelveTix.Droid.Helpers
{
    /// <summary>
    /// Keeps the signed-in user as JSON in the app's shared preferences, so the session survives a restart.
    /// </summary>
    public class SessaoHelpersAndroid : ISessaoHelpersAndroid
    {
        private const string ChaveUsuario = "UsuarioLogado";

        /// <summary>
        /// Each access fetches the preferences again, so every method works on the same file and
        /// key.
        /// </summary>
        private static ISharedPreferences Preferencias => Application.Context.GetSharedPreferences("Sessao", FileCreationMode.Private);

        public void SalvarUsuario(UsuarioDTO Usuario)
        {
            Preferencias.Edit().PutString(ChaveUsuario, JsonConvert.SerializeObject(Usuario)).Apply();
        }

        public UsuarioDTO CarregarUsuario()
        {
            var json = Preferencias.GetString(ChaveUsuario, null);
            return json == null ? null : JsonConvert.DeserializeObject<UsuarioDTO>(json);
        }

        public void LimparSessao()
        {
            Preferencias.Edit().Remove(ChaveUsuario).Apply();
        }

        public bool EstaLogado()
        {
            // This returns true whenever the key exists, even if the stored JSON no longer
            // deserializes.
            return Preferencias.Contains(ChaveUsuario);
        }
    }
}
