/*
 * Drives the app from its first screen through login, the terms link, the location permission
 * page, tracking and logout. After each step the tests read the printed screen, the device's
 * events and the service's records. Each test builds its own phone with a fresh data folder,
 * except the restart test, which passes the first phone's folder to the second. The session is
 * read through the static SessaoHelpers, so it reflects what the app did in the current test.
 */
using BelveTix.Helpers;
using Xunit;

namespace BelveTix.Tests
{
    /// <summary>Start, login, terms, permission page, tracking and logout, through MainActivity on the stand-in device.</summary>
    public class InicioTests
    {
        const string Cpf = "12345678909";
        const string Rastreamento = "com.belvetix.droid.TrackingService";
        /// <summary>
        /// Types the known CPF, ticks the terms and taps Entrar. Tests run these steps one at a
        /// time where they read the screen between them.
        /// </summary>
        static readonly string[] Entrar = { "digitar TxtCpf " + Cpf, "marcar ChkTermoUso", "tocar Entrar" };

        [Fact]
        public void StartShowsLoginWithoutASessionAndTheShellWithASavedOne()
        {
            // Holds the first phone's data folder, so the second phone, built after the first is
            // disposed, restarts the app with the session that the login saved.
            string pasta;
            using (var celular = new Celular())
            {
                Assert.StartsWith("== LoginPage ==", celular.Tela);
                celular.Executar(Entrar);
                pasta = celular.PastaDados;
            }
            using (var celular = new Celular(pastaDados: pasta))
            {
                Assert.StartsWith("== AppShell › MapaInicial", celular.Tela);
                Assert.Equal("71", SessaoHelpers.UsuarioLogado.CodUsuario);
            }
        }

        [Fact]
        public void KnownCpfSavesTheSessionAndShowsTheShellThenThePermissionPageWithoutPermission()
        {
            using var celular = new Celular();
            // Typing the eleven digits shows them formatted as 123.456.789-09 in the field.
            Assert.Contains("TxtCpf: [123.456.789-09]", celular.Executar(Entrar[0]));

            var tela = celular.Executar(Entrar[1], Entrar[2]);

            // With no location permission granted, the shell opens on the permission page rather
            // than the map, and no service is started.
            Assert.StartsWith("== AppShell › PermissaoLocalizacaoPage", tela);
            Assert.DoesNotContain("popups:", tela);
            Assert.True(SessaoHelpers.EstaLogado());
            Assert.Equal("71", SessaoHelpers.UsuarioLogado.CodUsuario);
            Assert.Empty(celular.Aparelho.Servicos());
        }

        [Theory]
        [InlineData(Cpf, false, "Clique em Concordo com os Termos e Condições de uso. Para poder acessar o aplicativo.")]
        [InlineData("", true, "Informe o seu CPF cadastrado no sistema")]
        [InlineData("11122233344", true, "Usuário não localizado.")]
        public void EntrarWithoutTermsOrWithAnEmptyOrUnknownCpfAlertsAndStaysOnLogin(string cpf, bool termos, string mensagem)
        {
            using var celular = new Celular();
            celular.Executar("digitar TxtCpf " + cpf);
            // The first case has a valid CPF but no ticked terms, so the terms check fails. The
            // other cases tick the terms, so the CPF check is what fails.
            if (termos)
                celular.Executar("marcar ChkTermoUso");

            var tela = celular.Executar("tocar Entrar");

            Assert.True(celular.Viu($"alerta: Atenção! | {mensagem} [Ok]"));
            Assert.StartsWith("== LoginPage ==", tela);
            Assert.DoesNotContain("popups:", tela);
            Assert.False(SessaoHelpers.EstaLogado());
        }

        [Fact]
        public void TermsLinkOpensTheTermsAddress()
        {
            using var celular = new Celular();
            celular.Executar("tocar Termos e Condições de uso");
            Assert.True(celular.Viu("abre android.intent.action.VIEW https://www.docs-portal.example/documentos/termos.pdf"));
        }

        [Fact]
        public void PermissionPageButtonOpensTheAppDetailsSettings()
        {
            using var celular = new Celular();
            celular.Executar(Entrar);
            celular.Executar("tocar Abrir configurações");
            Assert.True(celular.Viu("abre android.settings.APPLICATION_DETAILS_SETTINGS package:com.belvetix.droid"));
        }

        [Theory]
        [InlineData(24)]
        [InlineData(30)]
        [InlineData(34)]
        public void WithLocationPermissionLoginRunsTrackingInTheForegroundAndSendsThePosition(int sdk)
        {
            // The levels fall below and above 29, the level from which LocationAlways also needs
            // the background permission. Setting the level in antes means the app starts with it.
            using var celular = new Celular(antes: a => a.Sdk = sdk);

            var tela = celular.Executar("permitir", "gps -23.55 -46.63", Entrar[0], Entrar[1], Entrar[2]);

            Assert.StartsWith("== AppShell › MapaInicial", tela);
            Assert.True(celular.Aparelho.Servicos()[Rastreamento]);
            // The position reaches the service in the background, so this polls for up to
            // Esperar's default 5000 ms. It locks Api, as the other tests do around its
            // collections.
            Assert.True(Celular.Esperar(() =>
            {
                lock (celular.Api)
                    return celular.Api.Localizacoes.TryGetValue("71", out var l) && l.Latitude == "-23.55" && l.Longitude == "-46.63";
            }));
        }

        [Fact]
        public void SairDoAppClearsTheSessionStopsTrackingAndShowsLogin()
        {
            using var celular = new Celular();
            celular.Executar("permitir", "gps -23.55 -46.63", Entrar[0], Entrar[1], Entrar[2]);
            // Before logout only the tracking service's presence matters. After logout the test
            // expects no service at all.
            Assert.True(celular.Aparelho.Servicos().ContainsKey(Rastreamento));

            var tela = celular.Executar("menu Sair do app");

            Assert.StartsWith("== LoginPage ==", tela);
            Assert.False(SessaoHelpers.EstaLogado());
            Assert.Null(SessaoHelpers.UsuarioLogado);
            Assert.Empty(celular.Aparelho.Servicos());
        }
    }
}
