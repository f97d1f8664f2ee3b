// Stand-in for the app's web service (not in this repository): an HTTP server on 127.0.0.1 that
// serves the routes under /api/v1/ from a JSON data file, keeping its state in memory. It reads
// the app's requests into the PrineFen.DTO contracts and answers with them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using DalveZo;
using Newtonsoft.Json;
using PrineFen.DTO;

namespace Api
{
    public class ServicoWeb : IDisposable
    {
        class Dados
        {
            public string VersaoApp { get; set; }
            public List<UsuarioMobileDTO> Entregadores { get; set; } = new List<UsuarioMobileDTO>();
            public List<PedidoDTO> Pedidos { get; set; } = new List<PedidoDTO>();
        }

        readonly HttpListener listener = new HttpListener();
        readonly HashSet<PedidoDTO> anunciados = new HashSet<PedidoDTO>();

        public string Url { get; }
        public string VersaoApp { get; set; }
        public List<UsuarioMobileDTO> Entregadores { get; }
        public List<PedidoDTO> Pedidos { get; }
        /// <summary>The last position each courier sent, by the courier's CodUsuario.</summary>
        public Dictionary<string, AcessoDTO> Localizacoes { get; } = new Dictionary<string, AcessoDTO>();
        /// <summary>One line per request served.</summary>
        public List<string> Registro { get; } = new List<string>();

        public ServicoWeb(string arquivoDados, int porta = 0)
        {
            var dados = JsonConvert.DeserializeObject<Dados>(File.ReadAllText(arquivoDados));
            VersaoApp = dados.VersaoApp;
            Entregadores = dados.Entregadores;
            Pedidos = dados.Pedidos;

            if (porta == 0)
            {
                var livre = new TcpListener(IPAddress.Loopback, 0);
                livre.Start();
                porta = ((IPEndPoint)livre.LocalEndpoint).Port;
                livre.Stop();
            }
            Url = $"http://127.0.0.1:{porta}";
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            Task.Run(Atender);
        }

        public void Dispose() => listener.Close();

        async Task Atender()
        {
            while (listener.IsListening)
            {
                HttpListenerContext contexto;
                try { contexto = await listener.GetContextAsync(); }
                catch (Exception) { return; }

                string corpo = new StreamReader(contexto.Request.InputStream).ReadToEnd();
                string caminho = contexto.Request.Url.AbsolutePath;
                object resposta;
                int status = 200;
                lock (this)
                {
                    try { resposta = Responder(contexto.Request.HttpMethod, caminho, corpo); }
                    catch (KeyNotFoundException) { resposta = null; status = 404; }
                }

                string json = status == 404 ? "" : JsonConvert.SerializeObject(resposta);
                string linha = $"{contexto.Request.HttpMethod} {caminho} -> {status} {(json.Length > 200 ? json.Substring(0, 200) + "..." : json)}";
                lock (Registro) Registro.Add(linha);
                Console.WriteLine(linha);

                var bytes = Encoding.UTF8.GetBytes(json);
                contexto.Response.StatusCode = status;
                contexto.Response.ContentType = "application/json";
                contexto.Response.OutputStream.Write(bytes, 0, bytes.Length);
                contexto.Response.Close();
            }
        }

        object Responder(string metodo, string caminho, string corpo)
        {
            var partes = caminho.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
            if (partes.Length < 3 || partes[0] != "api" || partes[1] != "v1")
                throw new KeyNotFoundException();
            string rota = partes[2];

            if (metodo == "GET" && rota == "GetVersionApp" && partes.Length == 3)
                return VersaoApp;
            if (metodo == "GET" && rota == "Autenticar" && partes.Length == 4)
                return Autenticar(partes[3]);
            if (metodo != "POST")
                throw new KeyNotFoundException();

            var acesso = JsonConvert.DeserializeObject<AcessoDTO>(corpo) ?? new AcessoDTO();
            var entregador = Entregadores.FirstOrDefault(x => x.CodOrganizacao == acesso.CodOrganizacao && x.CodEmpresa == acesso.CodEmpresa && x.LoginUsuario == acesso.SenhaUsuario);
            var doEntregador = Pedidos.Where(x => entregador != null && x.CodColaborador == entregador.CodUsuario).ToList();
            var abertos = doEntregador.Where(x => x.DataConclusaoPedido == null).ToList();
            PedidoDTO pedido = partes.Length == 5 ? abertos.FirstOrDefault(x => x.CodPedido == partes[4]) : null;

            switch (string.Join("/", partes.Skip(2).Select((x, i) => i == 2 ? "{codPedido}" : x)))
            {
                case "Pedido":
                    abertos.ForEach(x => x.CountPedido = abertos.Count);
                    return abertos;
                case "AvisoSonoroNovoPedido":
                    return abertos.Any(x => !anunciados.Contains(x));
                case "EncerrarAvisoSonoroNovoPedido":
                    abertos.ForEach(x => anunciados.Add(x));
                    return true;
                case "LocalizacaoEntregador":
                    if (entregador == null)
                        return false;
                    Localizacoes[entregador.CodUsuario] = acesso;
                    return true;
                case "Historico/0":
                    return doEntregador.Where(x => x.DataConclusaoPedido != null).ToList();
                case "Pagamento/0":
                    return abertos;
                case "Iniciar/0":
                    string codPedido = acesso.CodigoPedido == null ? null : new Security().Descriptografar(acesso.CodigoPedido);
                    pedido = abertos.FirstOrDefault(x => x.CodPedido == codPedido);
                    if (pedido == null)
                        return false;
                    pedido.IniciouEntrega = true;
                    return true;
                case "Aguardar/0/{codPedido}":
                    if (pedido == null)
                        return false;
                    pedido.DataProcAguardandoCliente = DateTime.Now;
                    return true;
                case "Finalizar/0/{codPedido}":
                    if (pedido == null)
                        return false;
                    pedido.DataConclusaoPedido = DateTime.Now;
                    pedido.StatusEntrega = true;
                    return true;
                case "Ocorrencia/0/{codPedido}":
                    if (pedido == null)
                        return false;
                    pedido.Ocorrencia = true;
                    return true;
            }
            throw new KeyNotFoundException();
        }

        /// <summary>The courier with that CPF, name and emergency phone encrypted as the app expects; null when unknown.</summary>
        UsuarioMobileDTO Autenticar(string cpf)
        {
            var entregador = Entregadores.FirstOrDefault(x => x.Documento == cpf);
            if (entregador == null)
                return null;
            var security = new Security();
            return new UsuarioMobileDTO
            {
                CodOrganizacao = entregador.CodOrganizacao,
                CodEmpresa = entregador.CodEmpresa,
                NomeUsuario = security.Criptografar(entregador.NomeUsuario),
                LoginUsuario = entregador.LoginUsuario,
                CodUsuario = entregador.CodUsuario,
                TelefoneEmergencia = security.Criptografar(entregador.TelefoneEmergencia),
                PermiteSelecaoPedido = entregador.PermiteSelecaoPedido
            };
        }
    }
}
