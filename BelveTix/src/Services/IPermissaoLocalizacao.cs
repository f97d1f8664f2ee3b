namespace BelveTix.Services
{
    /// <summary>
    /// Platform hook to open the settings screen.
    /// </summary>
    public interface IPermissaoLocalizacao
    {
        void AbrirConfiguracoes();
    }
}
