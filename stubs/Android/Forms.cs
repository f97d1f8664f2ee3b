// Stand-in for Xamarin.Forms' Android platform (Xamarin.Forms.Platform.Android): Forms.Init,
// FormsAppCompatActivity.LoadApplication, the platform services (main thread, real timers, addresses opened
// through Android intents) and a headless screen that shows Application.MainPage as text (the Mapsui map view as
// the state that its renderer would draw) and applies touches.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android;
using Android.Content;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        /// <summary>Sets up Xamarin.Forms on this device; the calling (head's) assembly is scanned for [assembly: Dependency].</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Init(Context activity, global::Android.OS.Bundle bundle)
        {
            Registrar.ExtraAssemblies = new[] { Assembly.GetCallingAssembly() };
            Device.PlatformServices = new Platform.Android.ServicosDaPlataforma(Aparelho.Atual.Principal);
            Device.Info = new Platform.Android.InfoDoAparelho();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, Platform.Android.RecursosDoSistema>();
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        protected void LoadApplication(Application application) => Tela.Carregar(application);
    }

    class ServicosDaPlataforma : IPlatformServices
    {
        readonly Principal principal;
        public ServicosDaPlataforma(Principal principal) { this.principal = principal; }

        public bool IsInvokeRequired => !principal.NaThread;
        /// <summary>
        /// The theme is always light here, whereas Android reports it from the system's dark mode
        /// setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Device.Android;
        public void BeginInvokeOnMainThread(Action action) => principal.Postar(action);
        public Ticker CreateTicker() => new TickerSemAnimacoes();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
        public string GetMD5Hash(string input) => GetHash(input);
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) =>
            size switch { NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22, NamedSize.Title => 24, _ => 16 };
        /// <summary>
        /// Every name gives Color.Default here, whereas Android looks the name up among the
        /// system's colors.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;
        /// <summary>
        /// Images and other sources fetched by URI fail here, whereas Android downloads them over
        /// HTTP.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException("this device has no network but 127.0.0.1");
        /// <summary>
        /// Isolated storage is not available here, whereas Android gives the app its own store.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        /// <summary>
        /// This does nothing, whereas Android finishes the activity.
        /// </summary>
        public void QuitApplication() { }
        /// <summary>
        /// Every view measures 100 by 40 whatever the constraints, whereas Android asks the native
        /// view to measure itself.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 40));
        public void StartTimer(TimeSpan interval, Func<bool> callback) => principal.Temporizador(interval, callback);

        public void OpenUriAction(Uri uri) =>
            global::Android.App.Application.Context.StartActivity(new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(uri.OriginalString)).AddFlags(ActivityFlags.NewTask));
    }

    /// <summary>Animations are off on this screen (as with the animator duration scale off): they end at once.</summary>
    class TickerSemAnimacoes : Ticker
    {
        public override bool SystemEnabled => false;
        protected override void EnableTimer() => SendFinish();
        protected override void DisableTimer() { }
    }

    class InfoDoAparelho : DeviceInfo
    {
        /// <summary>
        /// The screen size here is fixed, whereas Android reads the size and density of the
        /// display.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 2340);
        public override Size ScaledScreenSize => new Size(360, 780);
        public override double ScalingFactor => 3;
    }

    class RecursosDoSistema : ISystemResourcesProvider
    {
        /// <summary>
        /// The dictionary is empty, so Device.Styles resources such as TitleStyle resolve to
        /// nothing, whereas Android fills them from the platform's text appearances.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>
    /// The headless screen: shows Application.MainPage (for a shell, its current page with the pushed ones), sends
    /// Appearing/Disappearing as pages come and go, answers alerts with their accept button, renders the shown page
    /// as text and applies the launcher's touches.
    /// </summary>
    public static class Tela
    {
        static readonly object assinante = new object();
        static readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> cartoes = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();
        static Application app;
        static Page mostrada;

        internal static void Carregar(Application application)
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(assinante, Page.AlertSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(assinante, Page.AlertSignalName, (pagina, alerta) =>
            {
                Aparelho.Atual.Registrar($"alerta: {alerta.Title} | {alerta.Message} [{alerta.Accept ?? alerta.Cancel}]");
                // Alerts are answered at once, true when there is an accept button and false
                // otherwise, with no dialog shown and no choice left to a user.
                Device.BeginInvokeOnMainThread(() => alerta.SetResult(alerta.Accept != null));
            });
            app = application;
            mostrada = null;
            application.PropertyChanged += (s, e) =>
            {
                if (s == app && e.PropertyName == nameof(Application.MainPage))
                    Mostrar();
            };
            Mostrar();
        }

        static void Mostrar()
        {
            var anterior = mostrada;
            mostrada = app.MainPage;
            anterior?.SendDisappearing();
            Preparar();
            mostrada?.SendAppearing();
        }

        /// <summary>What the renderers do after each message: create the shell's current page and enable the shown pages.</summary>
        internal static void Preparar()
        {
            if (mostrada is Shell shell && shell.CurrentItem?.CurrentItem?.CurrentItem is IShellContentController conteudo)
                conteudo.GetOrCreateContent();
            foreach (var p in new[] { mostrada, Atual() }.Concat(PopupNavigation.Instance.PopupStack).Where(p => p != null))
                p.IsPlatformEnabled = true;
        }

        static Page Atual() => mostrada is Shell shell ? shell.CurrentPage ?? shell : mostrada;

        public static string Texto()
        {
            Preparar();
            var atual = Atual();
            if (atual == null)
                return "(tela vazia)\n";
            var sb = new StringBuilder("== ");
            if (mostrada is Shell && atual != mostrada)
                sb.Append(mostrada.GetType().Name + " › ");
            sb.Append(atual.GetType().Name + (string.IsNullOrEmpty(atual.Title) ? "" : $" ({atual.Title})") + " ==\n");
            foreach (var l in Linhas(atual, ""))
                if (!string.IsNullOrEmpty(l.Linha))
                    sb.AppendLine(l.Linha);
            if (mostrada is Shell s)
            {
                var itens = ((IShellController)s).GenerateFlyoutGrouping().SelectMany(g => g);
                sb.AppendLine("menu: " + string.Join(" | ", itens.Select(i => Titulo(i) + (i == s.CurrentItem ? "*" : ""))));
                foreach (var v in new[] { s.FlyoutHeader, s.FlyoutFooter }.OfType<View>())
                    foreach (var l in Linhas(v, "menu: "))
                        if (!string.IsNullOrEmpty(l.Linha))
                            sb.AppendLine(l.Linha);
            }
            var popups = PopupNavigation.Instance.PopupStack;
            if (popups.Count > 0)
                sb.AppendLine("popups: " + string.Join(", ", popups.Select(p => p.GetType().Name)));
            return sb.ToString();
        }

        static string Titulo(Element item) => item is BaseShellItem b ? b.Title : item is MenuItem m ? m.Text : item.ToString();

        /// <summary>The visible elements in screen order, each with its line of text; a tappable span has a line of its own with no text.</summary>
        static List<(string Linha, Element Alvo, View Dono)> Linhas(Element e, string recuo, List<(string Linha, Element Alvo, View Dono)> linhas = null)
        {
            linhas ??= new List<(string Linha, Element Alvo, View Dono)>();
            if (e is VisualElement v && !v.IsVisible)
                return linhas;
            switch (e)
            {
                case Label l:
                    var spans = l.FormattedText?.Spans;
                    var texto = spans != null ? string.Concat(spans.Select(s => s.Text)) : l.Text;
                    linhas.Add((string.IsNullOrEmpty(texto) ? null : recuo + texto, l, l));
                    foreach (var s in spans?.Where(s => s.GestureRecognizers.Count > 0) ?? Enumerable.Empty<Span>())
                        linhas.Add((null, s, l));
                    break;
                case Entry en:
                    linhas.Add(($"{recuo}{Nome(en)}: [{en.Text}]", en, en));
                    break;
                case CheckBox c:
                    linhas.Add(($"{recuo}{Nome(c)}: [{(c.IsChecked ? "x" : " ")}]", c, c));
                    break;
                case Button b:
                    linhas.Add(($"{recuo}({b.Text})", b, b));
                    break;
                case Mapsui.UI.Forms.MapView m:
                    var (centro, eu, inv) = (m.Navigator.Center, m.MyLocationLayer.MyLocation, System.Globalization.CultureInfo.InvariantCulture);
                    linhas.Add((recuo + "mapa: " + string.Join(", ", (m.Map?.Layers.Select(k => (k.GetType().Name + " " + k.Name).Trim()) ?? new string[0])
                        .Concat(m.Map?.Widgets.Select(w => w.GetType().Name) ?? new string[0])), m, m));
                    linhas.Add((recuo + "mapa: centro " + (centro == null ? "-" : string.Create(inv, $"{centro.X:F2} {centro.Y:F2}")) + string.Create(inv, $", zoom {m.Navigator.Resolution}")
                        + ", minha localização " + (eu == null ? "-" : string.Create(inv, $"{eu.Value.Latitude} {eu.Value.Longitude}")) + (m.MyLocationFollow ? " (seguindo)" : ""), null, null));
                    break;
                case ActivityIndicator a:
                    linhas.Add((a.IsRunning ? recuo + "(carregando)" : null, a, a));
                    break;
                case ItemsView iv:
                    int n = 0;
                    foreach (var cartao in Cartoes(iv))
                    {
                        linhas.Add(($"{recuo}cartão {++n}:", null, null));
                        Linhas(cartao, recuo + "  ", linhas);
                    }
                    break;
                case Grid g:
                    foreach (var linha in g.Children.GroupBy(Grid.GetRow).OrderBy(r => r.Key))
                    {
                        var celulas = linha.OrderBy(Grid.GetColumn).Select(c => Linhas(c, recuo)).ToList();
                        var textos = celulas.SelectMany(c => c).Where(t => !string.IsNullOrEmpty(t.Linha)).Select(t => t.Linha.Substring(recuo.Length)).ToList();
                        bool juntar = textos.Count > 1 && celulas.All(c => c.Count(t => !string.IsNullOrEmpty(t.Linha)) <= 1);
                        if (juntar)
                            linhas.Add((recuo + string.Join(" ", textos), null, null));
                        linhas.AddRange(celulas.SelectMany(c => c).Select(t => juntar ? (null, t.Alvo, t.Dono) : t));
                    }
                    break;
                default:
                    foreach (var filho in ((IElementController)e).LogicalChildren)
                        Linhas(filho, recuo, linhas);
                    break;
            }
            return linhas;
        }

        /// <summary>One view per item, made from the item template and bound to the item, kept while the item stays in ItemsSource.</summary>
        static List<View> Cartoes(ItemsView iv)
        {
            var antigos = cartoes.GetValue(iv, _ => new Dictionary<object, View>());
            var novos = new Dictionary<object, View>();
            foreach (var item in iv.ItemsSource ?? Array.Empty<object>())
            {
                if (!antigos.TryGetValue(item, out var cartao) && !novos.TryGetValue(item, out cartao))
                {
                    cartao = iv.ItemTemplate?.CreateContent() as View ?? new Label { Text = item.ToString() };
                    cartao.BindingContext = item;
                    iv.AddLogicalChild(cartao);
                }
                novos[item] = cartao;
            }
            foreach (var velho in antigos.Where(a => !novos.ContainsKey(a.Key)))
                iv.RemoveLogicalChild(velho.Value);
            cartoes.AddOrUpdate(iv, novos);
            return ((IEnumerable)iv.ItemsSource ?? Array.Empty<object>()).Cast<object>().Select(i => novos[i]).ToList();
        }

        /// <summary>The x:Name of a page's element (the page's field that holds it).</summary>
        static string Nome(Element e)
        {
            var pagina = e.Parent;
            while (pagina != null && !(pagina is Page))
                pagina = pagina.Parent;
            return pagina?.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).FirstOrDefault(f => f.GetValue(pagina) == e)?.Name;
        }

        static bool ChamadoDe(Element e, string nome)
        {
            try { return e.FindByName(nome) == e; }
            catch (InvalidOperationException) { return false; }
        }

        static T Achar<T>(string nome) where T : Element =>
            Linhas(Atual(), "").Select(l => l.Alvo).OfType<T>().FirstOrDefault(e => ChamadoDe(e, nome));

        /// <summary>Applies a screen command; answers a message when it found nothing to touch.</summary>
        internal static string Aplicar(string comando, string argumento)
        {
            Preparar();
            switch (comando)
            {
                case "tela":
                    return null;
                case "digitar":
                {
                    var p = argumento.Split(' ', 2);
                    if (!(Achar<Entry>(p[0]) is Entry entrada))
                        return "entrada não encontrada: " + p[0];
                    entrada.Text = "";
                    foreach (char c in p.Length > 1 ? p[1] : "")
                        if ((entrada.Text ?? "").Length < entrada.MaxLength)
                            entrada.Text += c;
                    return null;
                }
                case "marcar":
                    if (!(Achar<CheckBox>(argumento) is CheckBox caixa))
                        return "caixa não encontrada: " + argumento;
                    caixa.IsChecked = !caixa.IsChecked;
                    return null;
                case "tocar":
                {
                    var p = argumento.Split(' ');
                    int n = 1;
                    if (p.Length > 1 && int.TryParse(p[p.Length - 1], out n))
                        argumento = string.Join(" ", p.Take(p.Length - 1));
                    else
                        n = 1;
                    var alvos = Linhas(Atual(), "").Where(l =>
                        l.Alvo is Button b ? b.Text == argumento || ChamadoDe(b, argumento)
                        : l.Alvo is Span s ? s.Text?.Trim() == argumento
                        : l.Alvo is View vw && vw.GestureRecognizers.Count > 0 && ((vw as Label)?.Text == argumento || ChamadoDe(vw, argumento))).ToList();
                    if (alvos.Count < n || n < 1)
                        return "nada para tocar: " + argumento;
                    var (_, alvo, dono) = alvos[n - 1];
                    // Buttons get only Clicked, with no Pressed or Released and no check of
                    // IsEnabled, whereas a real tap on a disabled button does nothing.
                    if (alvo is Button botao)
                        ((IButtonController)botao).SendClicked();
                    else
                        foreach (var g in (alvo is GestureElement ge ? ge.GestureRecognizers : ((View)alvo).GestureRecognizers).OfType<TapGestureRecognizer>())
                            g.SendTapped(dono);
                    return null;
                }
                case "menu":
                {
                    if (!(mostrada is Shell shell))
                        return "esta tela não tem menu";
                    var item = ((IShellController)shell).GenerateFlyoutGrouping().SelectMany(g => g).FirstOrDefault(i => Titulo(i) == argumento);
                    if (item == null)
                        return "item de menu não encontrado: " + argumento;
                    ((IShellController)shell).OnFlyoutItemSelected(item);
                    return null;
                }
                case "voltar":
                    // The top popup is popped without asking its OnBackButtonPressed, which
                    // Rg.Plugins.Popup consults first on Android. A back press the page doesn't
                    // handle, which Android passes on to the activity, only gives a message here.
                    if (PopupNavigation.Instance.PopupStack.Count > 0)
                        PopupNavigation.Instance.PopAsync();
                    else if (!mostrada.SendBackButtonPressed())
                        return "nada para voltar";
                    return null;
            }
            return "comando desconhecido: " + comando;
        }
    }
}
