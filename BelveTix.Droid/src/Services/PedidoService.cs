/*
 * Builds an AcessoDTO from the logged-in session user and passes it, with the debug flag, to
 * PedidoHelpers.Pedido. If UsuarioLogado is null, the resulting exception is swallowed.
 */
using Android.Media;
using Android.Content;
using Android.Net;
using Android.App;
using BelveTix.DTO;
using BelveTix.Helpers;
using System;
using BelveTix.Services;
using BelveTix.Droid.Helpers;
using Android.Provider;

namespace BelveTix.Droid.Services
{
    public class PedidoService : IPedidoService
    {

        public void AvisoDePedido(bool Debug)
        {
            try
            {
                var acesso = new AcessoDTO
                {
                    CodOrganizacao = SessaoHelpers.UsuarioLogado.CodOrganizacao,
                    CodEmpresa = SessaoHelpers.UsuarioLogado.CodEmpresa,
                    SenhaUsuario = SessaoHelpers.UsuarioLogado.LoginUsuario
                };
                // The discard means this method neither waits on nor inspects what Pedido returns.
                // The catch only sees exceptions raised before Pedido returns.
                _ = new PedidoHelpers().Pedido(Debug, acesso);
            }
            catch (Exception){}

        }
    }
}
