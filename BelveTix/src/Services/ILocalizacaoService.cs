namespace BelveTix.Services
{
    /// <summary>
    /// Platform hook to start and stop a location service.
    /// </summary>
    public interface ILocalizacaoService
    {
        void IniciarServico();
        void PararServico();
    }
}
