/*
 * Checks each shell screen's job by logging in as one of three couriers from telas.json, driving
 * the app with launcher commands and reading the printed screen. The tests also read the device's
 * event log and the service's orders and request log. Cpf has orders it may choose from,
 * NaoEscolhe may not choose, and SemPedidos has none. The tests use "esperar 1" wherever the app's
 * periodic work must run again before the screen is read. Service state and the event log are read
 * under locks on Api, Api.Registro and Aparelho.Eventos.
 */
using System;
using System.Globalization;
using System.Linq;
using BelveTix.Services;
using Mapsui.UI.Forms;
using Xamarin.Forms;
using Xunit;

namespace BelveTix.Tests
{
    /// <summary>The screens' jobs (version label, new-order alert and sound, map, orders, deliveries, checklist, occurrence), through the launcher's commands.</summary>
    public class TelasTests
    {
        const string Cpf = "12345678909", NaoEscolhe = "98765432100", SemPedidos = "11122233396", Dados = "telas.json";
        const string Som = "https://www.app-sounds.example/sons/novopedido.wav";
        static string[] Entrar(string cpf) => new[] { "digitar TxtCpf " + cpf, "marcar ChkTermoUso", "tocar Entrar" };

        /// <summary>
        /// Matches an event by its start, for events whose tail the test leaves open.
        /// </summary>
        static bool ViuInicio(Celular celular, string inicio)
        {
            lock (celular.Aparelho.Eventos) return celular.Aparelho.Eventos.Any(e => e.StartsWith(inicio));
        }

        [Theory]
        [InlineData("entregadores.json", "Versão do aplicativo 2.0")]
        [InlineData("versao21.json", "Há uma nova versão disponível.")]
        [InlineData(null, "Versão do aplicativo 1.0")]
        public void VersionLabelInTheShellAndOnLoginComparesTheBundledVersionWithTheService(string dados, string rotulo)
        {
            string pasta;
            // Logs in on a first phone, so the second phone restarts into the shell with a saved
            // session and its menu shows the version label.
            using (var antes = new Celular())
            {
                antes.Executar(Entrar(Cpf));
                pasta = antes.PastaDados;
            }
            // null: nothing answers at the service's address
            using var celular = new Celular(dados ?? "entregadores.json", pasta, a =>
            {
                // antes runs after Celular has set the service address, so this overrides it with
                // port 9 on the local host, where nothing answers.
                if (dados == null) Environment.SetEnvironmentVariable("BELVETIX_API_URL", "http://127.0.0.1:9");
            });

            // The label is the last line of the shell's menu and, after logout, of the login
            // screen. Each row's data file (or no service) decides which text is expected.
            Assert.EndsWith($"\nmenu: {rotulo}\n", celular.Tela);
            Assert.EndsWith($"\n{rotulo}\n", celular.Executar("menu Sair do app"));
        }

        [Fact]
        public void ShellAnnouncesNewOrdersWithTheLoopingSoundAtItsFirstCheckThenOnlyWhenAnotherArrives()
        {
            using var celular = new Celular(Dados);
            celular.Executar(Entrar(Cpf));
            // The first run finds the orders already in telas.json. Adding order 203 for courier
            // 71 then gives the second run a new order to announce.
            celular.Executar("esperar 1");
            lock (celular.Api) celular.Api.Pedidos.Add(new PrineFen.DTO.PedidoDTO { CodPedido = "203", CodColaborador = "71" });
            celular.Executar("esperar 1");

            // One announcement is: the looping sound starts, the alert shows, then the sound is
            // stopped and released. It must happen exactly twice, in this order, with no other
            // sound or alert events.
            string[] anuncio = { $"som tocando: {Som} (em laço)", "alerta: OBA!!! | Existe(m) pedido(s) para você realizar a entrega! [Vamos lá!]", "som parado: " + Som, "som liberado: " + Som };
            lock (celular.Aparelho.Eventos)
                Assert.Equal(anuncio.Concat(anuncio), celular.Aparelho.Eventos.Where(e => e.StartsWith("som") || e.StartsWith("alerta")));
            // Each request is logged as POST, the path under /api/v1/, the status and the answer.
            // There are three AvisoSonoroNovoPedido answers but only two announcements, because a
            // false answer is expected to play nothing and send no EncerrarAvisoSonoroNovoPedido.
            lock (celular.Api.Registro)
                Assert.Equal(new[] { "AvisoSonoroNovoPedido -> 200 true", "EncerrarAvisoSonoroNovoPedido -> 200 true", "AvisoSonoroNovoPedido -> 200 false", "AvisoSonoroNovoPedido -> 200 true", "EncerrarAvisoSonoroNovoPedido -> 200 true" },
                    celular.Api.Registro.Where(l => l.Contains("AvisoSonoro")).Select(l => l.Substring("POST /api/v1/".Length)));
        }

        [Fact]
        public void ASoundThatFailedToLoadPlaysAtTheNextAlert()
        {
            using var celular = new Celular(Dados);
            // DependencyService.Get returns the shared instance the app registered, so these calls
            // act on the app's own sound player.
            var som = DependencyService.Get<IPlaySoundService>();

            // With no network the first load fails. The second call, with the network back, must
            // load the sound and start it.
            celular.Aparelho.SemRede = true;
            som.PlaySoundNovoPedido();
            celular.Aparelho.SemRede = false;
            som.PlaySoundNovoPedido();

            Assert.True(celular.Viu($"som tocando: {Som} (em laço)"));
            // The sound loops, so it is stopped before the phone is disposed.
            som.StopSoundNovoPedido();
        }

        [Fact]
        public void MapShowsItsLayersAndFollowsThePositionEveryMinuteUntilLeft()
        {
            using var celular = new Celular(Dados);
            // Granting permission and giving a fix before login lets the map open already centred
            // and following the position.
            celular.Executar("permitir", "gps -23.55 -46.63");

            Assert.Contains("mapa: TileLayer Pizza Manager, MyLocationLayer, ScaleBarWidget\nmapa: centro -5190827.86 -2698668.74, zoom 5, minha localização -23.55 -46.63 (seguindo)\n",
                celular.Executar(Entrar(Cpf)));
            // A new fix plus one periodic run moves both the centre and the location marker.
            Assert.Contains("mapa: centro -5191941.05 -2699883.12, zoom 5, minha localização -23.56 -46.64 (seguindo)\n", celular.Executar("gps -23.56 -46.64", "esperar 1"));

            // After the map is left for Meus pedidos, a further fix must not reach it.
            celular.Executar("menu Meus pedidos", "gps -23.57 -46.65", "esperar 1");
            // Finds the map on the current page of the shell's first item by its name, mapView. It
            // must still hold -23.56, not -23.57.
            var mapa = (MapView)((IShellContentController)Shell.Current.Items[0].CurrentItem.CurrentItem).Page.FindByName("mapView");
            Assert.Equal(-23.56, mapa.MyLocationLayer.MyLocation?.Latitude);
        }

        [Theory]
        [InlineData("permitir")]
        [InlineData("gps -23.55 -46.63")]
        public void WithoutAFixOrWithoutPermissionTheMapWaitsForTheMinuteLoop(string estado)
        {
            using var celular = new Celular(Dados);
            celular.Executar(estado);
            celular.Executar(Entrar(Cpf));

            // With nothing read, the map prints dashes and zoom 0. Granting permission, giving a
            // fix and one run then fill it in, and the map follows.
            Assert.Contains("mapa: centro -, zoom 0, minha localização -\n", celular.Executar("menu Minha localização"));
            Assert.Contains("minha localização -23.55 -46.63 (seguindo)", celular.Executar("permitir", "gps -23.55 -46.63", "esperar 1"));
        }

        [Fact]
        public void WithoutAFixTheMapAsksForANewReadingEachTimeAFailedOneLeavesItWithout()
        {
            // location permission without background: no tracking service asks beside the map
            using var celular = new Celular(Dados, antes: a => a.Permissoes.Add(Android.Aparelho.Fina));
            celular.Executar(Entrar(Cpf));
            celular.Executar("menu Minha localização", "esperar 1");

            // Each new reading logs "localização pedida", and with no fix each one fails. The test
            // expects exactly three such readings across login, opening the map and one run.
            lock (celular.Aparelho.Eventos)
                Assert.Equal(3, celular.Aparelho.Eventos.Count(e => e == "localização pedida"));
        }

        [Fact]
        public void MeusPedidosShowsTheCardsByTheirRulesAndMovesAnOrderThroughItsStepsOnTheService()
        {
            using var celular = new Celular(Dados);
            celular.Executar(Entrar(Cpf));

            // Order 201 is paid in cash and shows the amount and change. Order 202 is PIX: it
            // shows "Pedido já foi pago.", no change line, and no phone, external ID or
            // observation lines.
            Assert.Contains("Total de pedido(s): 2\ncartão 1:\n  Pedido Nº: 201\n  Cliente: Maria\n  Telefone: 1133334444\n  ID externo: IF-9\n  Endereço: Rua A, 1\n"
                + "  Observação: Portão azul\n  Itens do pedido: 1x Pizza 1x Suco \n  Forma Pgto.: DINHEIRO\n  Valor a receber: R$ 62,50\n  Valor do troco: R$ 37,50\n  (Iniciar entrega)\n"
                + "cartão 2:\n  Pedido Nº: 202\n  Cliente: João\n  Endereço: Av. B, 500\n  Itens do pedido: 2x Pastel\n  Forma Pgto.: PIX\n  Valor a receber: Pedido já foi pago.\n  (Iniciar entrega)\nmenu:",
                celular.Executar("menu Meus pedidos"));
            // Starting the second card's order moves it to the top, turns its button into
            // Aguardando cliente and adds the Maps and Waze buttons.
            Assert.Contains("cartão 1:\n  Pedido Nº: 202\n  Cliente: João\n  Endereço: Av. B, 500\n  Itens do pedido: 2x Pastel\n  Forma Pgto.: PIX\n  Valor a receber: Pedido já foi pago.\n  (Aguardando cliente)\n  (Maps) (Waze)\ncartão 2:\n  Pedido Nº: 201\n",
                celular.Executar("tocar Iniciar entrega 2"));
            celular.Executar("tocar Waze", "tocar Maps");
            // The address is percent-encoded in both links: "Av. B, 500" becomes
            // "Av.%20B%2C%20500".
            Assert.True(celular.Viu("abre android.intent.action.VIEW waze://?q=Av.%20B%2C%20500&navigate=yes"));
            Assert.True(celular.Viu("abre android.intent.action.VIEW geo:0,0?q=Av.%20B%2C%20500"));
            Assert.Contains("Pedido Nº: 202\n  Cliente: João\n  Endereço: Av. B, 500\n  Itens do pedido: 2x Pastel\n  Forma Pgto.: PIX\n  Valor a receber: Pedido já foi pago.\n  (Confirmar entrega)\ncartão 2:",
                celular.Executar("tocar Aguardando cliente"));

            var tela = celular.Executar("tocar Confirmar entrega");

            // Confirming removes order 202 from the list, leaving a total of one. The service must
            // have recorded the start, the waiting time, the conclusion and the delivery status.
            Assert.Contains("Total de pedido(s): 1\ncartão 1:\n  Pedido Nº: 201\n", tela);
            Assert.DoesNotContain("202", tela);
            lock (celular.Api)
            {
                var pedido = celular.Api.Pedidos.Single(p => p.CodPedido == "202");
                Assert.True(pedido.IniciouEntrega && pedido.DataProcAguardandoCliente != null && pedido.DataConclusaoPedido != null && pedido.StatusEntrega);
            }
        }

        [Theory]
        [InlineData("Meus pedidos")]
        [InlineData("Informar ocorrência")]
        public void ACourierWhoMayNotChooseSeesOnlyTheStartedOrder(string tela)
        {
            using var celular = new Celular(Dados);
            celular.Executar(Entrar(NaoEscolhe));

            var texto = celular.Executar("menu " + tela);

            // NaoEscolhe sees only the started order 302, on both screens.
            Assert.Contains("cartão 1:\n  Pedido Nº: 302\n", texto);
            Assert.DoesNotContain("cartão 2", texto);
        }

        [Theory]
        [InlineData("Meus pedidos")]
        [InlineData("Minhas entregas")]
        [InlineData("Meu checklist")]
        [InlineData("Informar ocorrência")]
        public void WithoutOrdersEachListShowsTheNoOrdersLabel(string tela)
        {
            using var celular = new Celular(Dados);
            celular.Executar(Entrar(SemPedidos));

            var texto = celular.Executar("menu " + tela);

            // Each of the four lists shows the empty label, with no total and no card.
            Assert.Contains("\nNão existem pedido(s) no momento.\n", texto);
            Assert.DoesNotContain("Total de", texto);
            Assert.DoesNotContain("Pedido Nº", texto);
        }

        [Fact]
        public void MinhasEntregasShowsTheConcludedOrdersWithAmountsAndTimes()
        {
            using var celular = new Celular(Dados);
            celular.Executar(Entrar(Cpf));

            // A concluded order shows its amounts and the agreed and delivery times instead of an
            // address and items.
            Assert.Contains("Total de pedido(s): 1\ncartão 1:\n  Pedido Nº: 200\n  Cliente: Rita\n  Forma Pgto.: PIX\n  Valor a receber: R$ 40,00\n  Valor do troco: R$ 0,00\n"
                + "  Hora combinada: 12:40:00\n  Hora entrega: 12:35:00\nmenu:", celular.Executar("menu Minhas entregas"));

            // the next day's history is empty: coming back shows no old card or total
            lock (celular.Api) celular.Api.Pedidos.RemoveAll(p => p.DataConclusaoPedido != null);
            // Leaving and returning reloads the list. With the concluded orders gone, the old card
            // and total must be cleared rather than kept.
            var texto = celular.Executar("menu Meu checklist", "menu Minhas entregas");
            Assert.Contains("\nNão existem pedido(s) no momento.\n", texto);
            Assert.DoesNotContain("Total de", texto);
            Assert.DoesNotContain("Pedido Nº", texto);
        }

        [Theory]
        [InlineData("pt-BR", "7,50")]
        [InlineData("en-US", "7.50")]
        public void MeuChecklistShowsTheOpenOrdersTheirCountAndTheTotalChangeInTheDevicesCulture(string cultura, string troco)
        {
            // The culture is set before the app starts. Only the total change follows it; the card
            // amounts print R$ 25,00 and R$ 5,00 in both cultures.
            using var celular = new Celular(Dados, antes: a => CultureInfo.DefaultThreadCurrentCulture = new CultureInfo(cultura));
            celular.Executar(Entrar(NaoEscolhe));

            Assert.Contains($"Total de pedido(s): 2\nTotal de troco: {troco}\ncartão 1:\n  Pedido Nº: 301\n  Cliente: Paula\n  Itens do pedido: 1x Esfiha 1x Suco \n  Forma Pgto.: DINHEIRO\n"
                + "  Valor a receber: R$ 25,00\n  Valor do troco: R$ 5,00\ncartão 2:\n  Pedido Nº: 302\n", celular.Executar("menu Meu checklist"));
        }

        [Theory]
        [InlineData(Cpf, "11911112222", "201", "Bruno Dias está solicitando ajuda. Ele está com o *pedido número 201*, referente ao *cliente Maria*, localizado no *endereço Rua A, 1*.")]
        [InlineData(SemPedidos, "11933334444", null, "Caio Reis está solicitando ajuda.")]
        public void InformarOcorrenciaRegistersTheOrdersOccurrenceAndOpensWhatsAppToTheEmergencyPhone(string cpf, string telefone, string pedido, string mensagem)
        {
            using var celular = new Celular(Dados);
            celular.Executar(Entrar(cpf));

            celular.Executar("menu Informar ocorrência", "tocar Informar ocorrência");

            // With an open order, the message names its number, client and address between
            // asterisks. Without one, it names only the courier.
            var texto = $"*!!! ATENÇÃO !!!* O entregador {mensagem} Entre em contato o mais rápido possível para resolver a situação.";
            // The link is wa.me with +55 before the courier's phone, and the text escaped by
            // Uri.EscapeDataString.
            Assert.True(celular.Viu($"abre android.intent.action.VIEW https://wa.me/+55{telefone}?text={Uri.EscapeDataString(texto)}"));
            Assert.True(ViuInicio(celular, "alerta: Aviso | Verifique se a mensagem foi enviada"));
            // Only the order named in the message is flagged with an occurrence on the service;
            // for SemPedidos no order is flagged.
            lock (celular.Api)
                Assert.Equal(pedido == null ? new string[0] : new[] { pedido }, celular.Api.Pedidos.Where(p => p.Ocorrencia).Select(p => p.CodPedido));
        }
    }
}
