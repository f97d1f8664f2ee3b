using BelveTix.Services;

namespace BelveTix.Services
{
    /// <summary>
    /// Platform hook for order notices, taking the same Debug flag the API calls use.
    /// </summary>
    public interface IPedidoService
    {
        void AvisoDePedido(bool Debug);
    }
}
