using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using Android;
using Api;
using Rg.Plugins.Popup.Services;
using Xunit;

// Xamarin.Forms, the device and the session are static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BelveTix.Tests
{
    /// <summary>
    /// A phone for a test: the web service stand-in serving a data file from Dados/, and the app started by
    /// MainActivity on a new stand-in Android device, driven and read with the launcher's commands.
    /// </summary>
    public sealed class Celular : IDisposable
    {
        public ServicoWeb Api { get; }
        public Aparelho Aparelho { get; }
        public string PastaDados { get; }

        /// <param name="pastaDados">the app's data folder: a previous phone's one restarts the app with its data</param>
        /// <param name="antes">sets the device's state (SDK level...) before the app starts</param>
        public Celular(string dados = "entregadores.json", string pastaDados = null, Action<Aparelho> antes = null)
        {
            Api = new ServicoWeb(Path.Combine(AppContext.BaseDirectory, "Dados", dados));
            Environment.SetEnvironmentVariable("BELVETIX_API_URL", Api.Url);
            PastaDados = pastaDados ?? Directory.CreateTempSubdirectory("aparelho").FullName;
            Aparelho = new Aparelho(PastaDados);
            antes?.Invoke(Aparelho);
            while (PopupNavigation.Instance.PopupStack.Count > 0)
                PopupNavigation.Instance.PopAsync();
            Aparelho.AbrirApp(Assembly.Load("BelveTix.Droid"));
        }

        /// <summary>The screen as the launcher prints it.</summary>
        public string Tela => Aparelho.LerTela();

        /// <summary>Runs launcher commands in order, each of which must find what it touches; answers the screen.</summary>
        public string Executar(params string[] comandos)
        {
            foreach (var comando in comandos)
                Assert.Null(Aparelho.Executar(comando));
            return Tela;
        }

        public bool Viu(string evento)
        {
            lock (Aparelho.Eventos) return Aparelho.Eventos.Contains(evento);
        }

        public static bool Esperar(Func<bool> condicao, int ms = 5000)
        {
            var relogio = Stopwatch.StartNew();
            while (!condicao())
            {
                if (relogio.ElapsedMilliseconds > ms)
                    return false;
                Thread.Sleep(20);
            }
            return true;
        }

        public void Dispose()
        {
            Aparelho.Dispose();
            Api.Dispose();
        }
    }
}
