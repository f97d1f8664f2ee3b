// Stand-in for the Android device: the state that tests and the launcher set (position, granted permissions,
// SDK level, data connection; locale pt-BR; the app's data folder), the installed app's manifest, the main thread that runs the
// app with its timers and clock, the services it runs, and the log of what happens on it (alerts, opened addresses, sounds, services).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Java.Lang;
using Tela = Xamarin.Forms.Platform.Android.Tela;

namespace Android
{
    public sealed class Aparelho : IDisposable
    {
        const string Ns = "{http://schemas.android.com/apk/res/android}";
        public const string Fina = "android.permission.ACCESS_FINE_LOCATION", Aproximada = "android.permission.ACCESS_COARSE_LOCATION",
            SegundoPlano = "android.permission.ACCESS_BACKGROUND_LOCATION";
        static readonly string[] Perigosas = { Fina, Aproximada, SegundoPlano };

        public static Aparelho Atual { get; private set; }

        public int Sdk { get; set; } = 34;
        /// <summary>The GPS fix; null while the device has none (location off).</summary>
        public (double Latitude, double Longitude)? Posicao { get; set; }
        public HashSet<string> Permissoes { get; } = new HashSet<string>();
        /// <summary>No data connection: media from the internet fails to load (the web service stand-in is still reached).</summary>
        public bool SemRede { get; set; }
        public string PastaDados { get; }
        public string Pacote { get; private set; }
        public List<string> Eventos { get; } = new List<string>();
        public event Action<string> Evento;

        internal readonly Principal Principal = new Principal();
        internal readonly HashSet<string> Canais = new HashSet<string>();
        internal Context Contexto;
        readonly Dictionary<string, Service> servicos = new Dictionary<string, Service>();
        XElement manifesto;

        public Aparelho(string pastaDados)
        {
            PastaDados = pastaDados;
            Atual = this;
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("pt-BR");
            Principal.AposCadaMensagem = Tela.Preparar;
        }

        public void Registrar(string evento)
        {
            lock (Eventos) Eventos.Add(evento);
            Evento?.Invoke(evento);
        }

        /// <summary>Installs the app from its assembly's folder (AndroidManifest.xml beside it) and launches its MainLauncher activity.</summary>
        public void AbrirApp(Assembly apk)
        {
            manifesto = XElement.Load(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(apk.Location), "AndroidManifest.xml"));
            Pacote = (string)manifesto.Attribute("package");
            // Every requested permission except the three location ones is granted at install,
            // whereas Android also holds back other dangerous ones, such as notifications from API
            // 33, until the user grants them.
            Permissoes.UnionWith(Pedidas().Except(Perigosas));
            var atividade = apk.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Contexto = new Application();
            Registrar($"{manifesto.Element("application").Attribute(Ns + "label")?.Value} ({Pacote}): {atividade.Name}");
            Principal.Postar(() => ((Activity)Activator.CreateInstance(atividade)).Criar());
            EsperarOcioso();
        }

        IEnumerable<string> Pedidas() => manifesto.Elements("uses-permission").Select(x => (string)x.Attribute(Ns + "name"));

        /// <summary>The user grants the location permissions that the app asks for.</summary>
        public void Permitir() => Permissoes.UnionWith(Pedidas().Intersect(Perigosas));

        XElement Declaracao(string nome) => manifesto.Element("application").Elements("service").FirstOrDefault(s => (string)s.Attribute(Ns + "name") == nome);

        /// <summary>Running services by class name, and whether each is in the foreground.</summary>
        public Dictionary<string, bool> Servicos()
        {
            lock (servicos) return servicos.ToDictionary(s => s.Key, s => s.Value.EmPrimeiroPlano);
        }

        /// <summary>
        /// No limit on starting services while the app is in the background applies here, which
        /// Android enforces for StartService from API 26.
        /// </summary>
        internal ComponentName IniciarServico(Intent intent, bool primeiroPlano)
        {
            string nome = Class.FromType(intent.Tipo).Name;
            if (Declaracao(nome) == null)
            {
                Registrar($"serviço {nome} não declarado no manifesto");
                return null;
            }
            Principal.Postar(() =>
            {
                try
                {
                    Service s;
                    bool novo;
                    lock (servicos)
                        if (novo = !servicos.TryGetValue(nome, out s))
                            servicos[nome] = s = (Service)Activator.CreateInstance(intent.Tipo);
                    if (novo)
                    {
                        Registrar($"serviço iniciado: {intent.Tipo.Name}");
                        s.OnCreate();
                    }
                    s.OnStartCommand(intent, 0, ++s.Inicios);
                    // The check comes straight after OnStartCommand returns, and a failure only
                    // logs and destroys the service, whereas Android allows a few seconds for
                    // StartForeground and then ends the app.
                    if (primeiroPlano && !s.EmPrimeiroPlano)
                        throw new InvalidOperationException("Context.startForegroundService() did not then call Service.startForeground()");
                }
                catch (System.Exception e)
                {
                    Registrar($"{intent.Tipo.Name} falhou: {e.Message}");
                    Destruir(nome);
                }
            });
            return new ComponentName(Pacote, nome);
        }

        internal bool PararServico(Intent intent)
        {
            string nome = Class.FromType(intent.Tipo).Name;
            bool rodando;
            lock (servicos) rodando = servicos.ContainsKey(nome);
            if (rodando)
                Principal.Postar(() => Destruir(nome));
            return rodando;
        }

        void Destruir(string nome)
        {
            Service s;
            lock (servicos)
                if (!servicos.Remove(nome, out s))
                    return;
            s.OnDestroy();
            Registrar($"serviço parado: {s.GetType().Name}");
        }

        internal void PrimeiroPlano(Service s, int id, Notification n)
        {
            var tipo = (string)Declaracao(Class.FromType(s.GetType()).Name)?.Attribute(Ns + "foregroundServiceType");
            // This check goes by the device's level, whereas Android goes by the app's target SDK,
            // and it throws UnauthorizedAccessException where Android throws SecurityException.
            if (Sdk >= 28 && !Permissoes.Contains("android.permission.FOREGROUND_SERVICE"))
                throw new UnauthorizedAccessException("startForeground requires android.permission.FOREGROUND_SERVICE");
            // From API 34 a missing type fails here and only the location type has its permissions
            // checked, whereas Android requires the matching permission for every declared type
            // and again goes by the target SDK.
            if (Sdk >= 34 && (tipo == null || tipo == "location" && !(Permissoes.Contains("android.permission.FOREGROUND_SERVICE_LOCATION") && Permissoes.Overlaps(new[] { Fina, Aproximada }))))
                throw new UnauthorizedAccessException($"startForeground with type {tipo} requires its foreground service permission and a location permission");
            if (n.Icone == 0 || Sdk >= 26 && !Canais.Contains(n.Canal ?? ""))
                throw new InvalidOperationException("Bad notification for startForeground");
            s.EmPrimeiroPlano = true;
            Registrar($"{s.GetType().Name} em primeiro plano, notificação {id}: {n.Titulo} - {n.Texto}");
        }

        /// <summary>Runs one launcher command (see README) and waits until the app is idle; answers a message when the command did nothing.</summary>
        public string Executar(string linha)
        {
            var partes = linha.Trim().Split(' ', 2);
            string comando = partes[0], resto = partes.Length > 1 ? partes[1].Trim() : "", resposta = null;
            if (comando == "gps")
            {
                var p = resto.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();
                Posicao = (p[0], p[1]);
            }
            else if (comando == "permitir")
                Permitir();
            else if (comando == "esperar")
                Principal.Avancar(TimeSpan.FromMinutes(double.Parse(resto, CultureInfo.InvariantCulture)));
            else
                resposta = Principal.Invocar(() => Tela.Aplicar(comando, resto));
            EsperarOcioso();
            return resposta;
        }

        public string LerTela() => Principal.Invocar(Tela.Texto);

        public bool EsperarOcioso(int ms = 10000) => Principal.EsperarOcioso(ms);

        /// <summary>The device shuts down: the main thread and its timers stop, running services are destroyed.</summary>
        public void Dispose()
        {
            Principal.Parar();
            Evento = null;
            foreach (var nome in Servicos().Keys)
                Destruir(nome);
        }
    }

    /// <summary>
    /// The main thread (Android's main looper): runs posted messages in order, is the synchronization context of
    /// the app's awaits, and tells when the app is idle: nothing queued or running, no async void method pending,
    /// no HTTP request in flight, and nothing happened for a moment.
    /// </summary>
    sealed class Principal : SynchronizationContext
    {
        static int http;
        static long ultimo = Environment.TickCount64;
        readonly BlockingCollection<Action> fila = new BlockingCollection<Action>();
        readonly List<Agendado> temporizadores = new List<Agendado>();
        long avanco;
        readonly Thread thread;
        int operacoes;
        volatile bool ocupado, parado;
        internal Action AposCadaMensagem;

        static Principal()
        {
            System.Diagnostics.DiagnosticListener.AllListeners.Subscribe(new Observador<System.Diagnostics.DiagnosticListener>(l =>
            {
                if (l.Name == "HttpHandlerDiagnosticListener")
                    l.Subscribe(new Observador<KeyValuePair<string, object>>(e =>
                    {
                        if (e.Key.EndsWith("HttpRequestOut.Start")) Interlocked.Increment(ref http);
                        if (e.Key.EndsWith("HttpRequestOut.Stop")) Interlocked.Decrement(ref http);
                        ultimo = Environment.TickCount64;
                    }), (n, a, b) => true);
            }));
        }

        public Principal()
        {
            thread = new Thread(() =>
            {
                SetSynchronizationContext(this);
                foreach (var mensagem in fila.GetConsumingEnumerable())
                {
                    if (parado)
                        break;
                    ocupado = true;
                    // An exception from a message is logged and the loop goes on, whereas on
                    // Android an uncaught exception on the main thread ends the app's process.
                    try { mensagem(); AposCadaMensagem?.Invoke(); }
                    catch (System.Exception e) { Aparelho.Atual?.Registrar($"exceção não tratada: {e.GetType().Name}: {e.Message}"); }
                    ultimo = Environment.TickCount64;
                    ocupado = false;
                }
            }) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public bool NaThread => Thread.CurrentThread == thread;
        public override void Post(SendOrPostCallback d, object state) => Postar(() => d(state));
        public override void Send(SendOrPostCallback d, object state) => Invocar(() => { d(state); return 0; });
        public override void OperationStarted() => Interlocked.Increment(ref operacoes);
        public override void OperationCompleted() => Interlocked.Decrement(ref operacoes);
        public override SynchronizationContext CreateCopy() => this;

        public bool Postar(Action mensagem)
        {
            ultimo = Environment.TickCount64;
            try { fila.Add(mensagem); return true; }
            catch (InvalidOperationException) { return false; }
        }

        public T Invocar<T>(Func<T> f)
        {
            if (NaThread)
                return f();
            var t = new TaskCompletionSource<T>();
            if (!Postar(() => { try { t.SetResult(f()); } catch (System.Exception e) { t.SetException(e); } }))
                throw new InvalidOperationException("the app's process has ended");
            return t.Task.GetAwaiter().GetResult();
        }

        /// <summary>The device's clock: real time plus what Avancar moved it on.</summary>
        long Relogio => Environment.TickCount64 + Interlocked.Read(ref avanco);

        sealed class Agendado { public Timer Timer; public long Proximo, Intervalo; public Func<bool> Callback; }

        /// <summary>Device.StartTimer: the callback runs on this thread every interval while it answers true.</summary>
        public void Temporizador(TimeSpan intervalo, Func<bool> callback)
        {
            var t = new Agendado { Intervalo = (long)intervalo.TotalMilliseconds, Callback = callback };
            t.Timer = new Timer(_ => Disparar(t));
            lock (temporizadores)
            {
                temporizadores.Add(t);
                t.Proximo = Relogio + t.Intervalo;
                t.Timer.Change(t.Intervalo, Timeout.Infinite);
            }
        }

        /// <summary>Posts the timer's ticks that are due by the device's clock and arms it for the next one.</summary>
        void Disparar(Agendado t)
        {
            lock (temporizadores)
            {
                if (!temporizadores.Contains(t))
                    return;
                for (; t.Proximo <= Relogio; t.Proximo += t.Intervalo)
                    Postar(() =>
                    {
                        lock (temporizadores) if (!temporizadores.Contains(t)) return;
                        if (!t.Callback())
                            lock (temporizadores) if (temporizadores.Remove(t)) t.Timer.Dispose();
                    });
                t.Timer.Change(Math.Max(0, t.Proximo - Relogio), Timeout.Infinite);
            }
        }

        /// <summary>Moves the device's clock on: the timers due by then fire at once, in order.</summary>
        public void Avancar(TimeSpan tempo)
        {
            Interlocked.Add(ref avanco, (long)tempo.TotalMilliseconds);
            lock (temporizadores) temporizadores.ToList().ForEach(Disparar);
        }

        public bool EsperarOcioso(int ms)
        {
            var fim = Environment.TickCount64 + ms;
            while (Environment.TickCount64 < fim)
            {
                if (fila.Count == 0 && !ocupado && operacoes <= 0 && http <= 0 && Environment.TickCount64 - ultimo > 150)
                    return true;
                Thread.Sleep(20);
            }
            return false;
        }

        public void Parar()
        {
            parado = true;
            fila.CompleteAdding();
            lock (temporizadores) { temporizadores.ForEach(t => t.Timer.Dispose()); temporizadores.Clear(); }
        }

        sealed class Observador<T> : IObserver<T>
        {
            readonly Action<T> aoReceber;
            public Observador(Action<T> aoReceber) { this.aoReceber = aoReceber; }
            public void OnNext(T value) => aoReceber(value);
            public void OnError(System.Exception error) { }
            public void OnCompleted() { }
        }
    }
}
