// Stand-in for Mono.Android: the Android OS types that the head calls (context, intents, services, activity
// manager, notifications, shared preferences, media player, settings, build version, Java class names).
// They act on the device, Android.Aparelho.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using Android.App;
using Android.Content;
using Android.OS;

namespace Java.Lang
{
    public class Object { }

    public sealed class Class : Object
    {
        Class(string name) { Name = name; }
        public string Name { get; }
        /// <summary>
        /// A service with no Name on [Service] gets its managed full name as its Java class name
        /// here, whereas Xamarin.Android generates a hashed package name for it.
        /// </summary>
        public static Class FromType(Type type) => new Class(type.GetCustomAttribute<ServiceAttribute>()?.Name ?? type.FullName);
    }
}

namespace Android
{
    public sealed class Resource
    {
        public static class Drawable { public const int IcMenuMylocation = 17301582; }
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>Resource ids come from the designer files as they are; there is no generated table to read.</summary>
        public static void UpdateIdValues() { }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public string Name { get; set; }
    }

    public class Application : Context
    {
        public static Context Context => Aparelho.Atual.Contexto;
    }

    public class Activity : Context
    {
        protected virtual void OnCreate(Bundle savedInstanceState) { }
        internal void Criar() => OnCreate(null);
    }

    public enum StartCommandResult { Sticky = 1, NotSticky = 2, RedeliverIntent = 3 }

    [Flags]
    public enum StartCommandFlags { Redelivery = 1, Retry = 2 }

    public abstract class Service : Context
    {
        internal bool EmPrimeiroPlano;
        internal int Inicios;
        public abstract IBinder OnBind(Intent intent);
        public virtual void OnCreate() { }
        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
        public virtual void OnDestroy() { }
        public void StartForeground(int id, Notification notification) => Aparelho.Atual.PrimeiroPlano(this, id, notification);
        /// <summary>
        /// The removeNotification argument is ignored: the flag is cleared and the change logged,
        /// whereas Android removes the notification when the argument is true.
        /// </summary>
        public void StopForeground(bool removeNotification)
        {
            EmPrimeiroPlano = false;
            Aparelho.Atual.Registrar($"{GetType().Name} saiu do primeiro plano");
        }
    }

    public class ActivityManager : Java.Lang.Object
    {
        public IList<RunningServiceInfo> GetRunningServices(int maxNum) =>
            Aparelho.Atual.Servicos().Keys.Take(maxNum).Select(n => new RunningServiceInfo { Service = new ComponentName(Aparelho.Atual.Pacote, n) }).ToList();

        public class RunningServiceInfo : Java.Lang.Object
        {
            public ComponentName Service { get; set; }
        }
    }

    public enum NotificationImportance { None = 0, Min = 1, Low = 2, Default = 3, High = 4 }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; Name = name; }
        public string Id { get; }
        public string Name { get; }
    }

    public class NotificationManager : Java.Lang.Object
    {
        public void CreateNotificationChannel(NotificationChannel channel) => Aparelho.Atual.Canais.Add(channel.Id);
    }

    public class Notification : Java.Lang.Object
    {
        internal string Canal, Titulo, Texto;
        internal int Icone;

        public class Builder : Java.Lang.Object
        {
            readonly Notification n = new Notification();
            public Builder(Context context, string channelId) { n.Canal = channelId; }
            public Builder SetContentTitle(string title) { n.Titulo = title; return this; }
            public Builder SetContentText(string text) { n.Texto = text; return this; }
            public Builder SetSmallIcon(int icon) { n.Icone = icon; return this; }
            /// <summary>
            /// The ongoing flag is dropped here, whereas Android makes such a notification one the
            /// user can't dismiss.
            /// </summary>
            public Builder SetOngoing(bool ongoing) => this;
            public Notification Build() => n;
        }
    }
}

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string ActivityService = "activity";
        public const string NotificationService = "notification";

        public string PackageName => Aparelho.Atual.Pacote;

        /// <summary>
        /// Only these two names give a manager, a new one per call, and any other name gives null,
        /// though Android serves many more system services.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name) =>
            name == ActivityService ? new ActivityManager() : name == NotificationService ? new NotificationManager() : (Java.Lang.Object)null;

        public ComponentName StartService(Intent service) => Aparelho.Atual.IniciarServico(service, false);

        public ComponentName StartForegroundService(Intent service)
        {
            if (Aparelho.Atual.Sdk < 26)
                throw new MissingMethodException("Context.startForegroundService exists from API 26");
            return Aparelho.Atual.IniciarServico(service, true);
        }

        public bool StopService(Intent service) => Aparelho.Atual.PararServico(service);

        /// <summary>
        /// This only logs the action and data, so nothing opens and the flags go unchecked, while
        /// Android throws when a non-activity context starts an activity without NewTask.
        /// </summary>
        public void StartActivity(Intent intent) => Aparelho.Atual.Registrar($"abre {intent.Action} {intent.Data}");

        /// <summary>
        /// The mode is ignored and the values are kept as JSON in name.json, whereas Android keeps
        /// XML in name.xml and reuses one object per name.
        /// </summary>
        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) =>
            new Preferencias(Path.Combine(Aparelho.Atual.PastaDados, "shared_prefs", name + ".json"));
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";

        public Intent(Context packageContext, Type type) { Tipo = type; }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }

        internal Type Tipo { get; }
        public string Action { get; }
        public Android.Net.Uri Data { get; private set; }
        public ActivityFlags Flags { get; private set; }

        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
    }

    [Flags]
    public enum ActivityFlags { NewTask = 0x10000000 }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(string pkg, string cls) { PackageName = pkg; ClassName = cls; }
        public string PackageName { get; }
        public string ClassName { get; }
    }

    public enum FileCreationMode { Private = 0 }

    public interface ISharedPreferences
    {
        bool Contains(string key);
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor Remove(string key);
        void Apply();
    }

    /// <summary>A preferences file in the app's data folder, as JSON.</summary>
    class Preferencias : Java.Lang.Object, ISharedPreferences
    {
        readonly string arquivo;
        public Preferencias(string arquivo) { this.arquivo = arquivo; }

        Dictionary<string, string> Ler()
        {
            lock (typeof(Preferencias))
                return File.Exists(arquivo) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(arquivo)) : new Dictionary<string, string>();
        }

        public bool Contains(string key) => Ler().ContainsKey(key);
        public string GetString(string key, string defValue) => Ler().TryGetValue(key, out var v) ? v : defValue;
        public ISharedPreferencesEditor Edit() => new Editor(this);

        class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly Preferencias p;
            readonly List<Action<Dictionary<string, string>>> mudancas = new List<Action<Dictionary<string, string>>>();
            public Editor(Preferencias p) { this.p = p; }

            public ISharedPreferencesEditor PutString(string key, string value) { mudancas.Add(d => d[key] = value); return this; }
            public ISharedPreferencesEditor Remove(string key) { mudancas.Add(d => d.Remove(key)); return this; }

            /// <summary>
            /// This reads, changes and writes the file before returning, whereas Android's apply
            /// updates memory at once and writes to disk in the background.
            /// </summary>
            public void Apply()
            {
                lock (typeof(Preferencias))
                {
                    var d = p.Ler();
                    mudancas.ForEach(m => m(d));
                    Directory.CreateDirectory(Path.GetDirectoryName(p.arquivo));
                    File.WriteAllText(p.arquivo, JsonSerializer.Serialize(d));
                }
            }
        }
    }
}

namespace Android.OS
{
    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => (BuildVersionCodes)Aparelho.Atual.Sdk;
        }
    }

    public enum BuildVersionCodes { O = 26, Q = 29, Tiramisu = 33, UpsideDownCake = 34 }

    public class Bundle : Java.Lang.Object { }

    public interface IBinder { }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string texto;
        Uri(string texto) { this.texto = texto; }
        public static Uri Parse(string uriString) => new Uri(uriString);
        public override string ToString() => texto;
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
    }
}

namespace Android.Media
{
    public enum Stream { Music = 3 }

    /// <summary>Plays nothing aloud: the device logs when the sound starts, stops and is released.</summary>
    public class MediaPlayer : Java.Lang.Object
    {
        string fonte;
        bool preparado, liberado, erro;

        public bool Looping { get; set; }
        public bool IsPlaying { get; private set; }

        public void SetAudioStreamType(Stream streamtype) => Estado(!liberado);
        public void SetDataSource(string path) { Estado(!liberado && fonte == null); fonte = path; }
        public void SetVolume(float leftVolume, float rightVolume) => Estado(!liberado);
        /// <summary>A sound from the internet fails to load without a data connection, leaving the player in its error state.</summary>
        public void Prepare()
        {
            Estado(!liberado && !erro && fonte != null);
            if (Aparelho.Atual.SemRede && fonte.StartsWith("http"))
            {
                erro = true;
                throw new System.IO.IOException("Prepare failed.: status=0x1");
            }
            preparado = true;
        }

        public void Start()
        {
            Estado(preparado && !liberado);
            IsPlaying = true;
            Aparelho.Atual.Registrar($"som tocando: {fonte}{(Looping ? " (em laço)" : "")}");
        }

        public void Stop()
        {
            Estado(preparado && !liberado);
            IsPlaying = preparado = false;
            Aparelho.Atual.Registrar($"som parado: {fonte}");
        }

        public void Release()
        {
            IsPlaying = preparado = false;
            liberado = true;
            Aparelho.Atual.Registrar($"som liberado: {fonte}");
        }

        /// <summary>
        /// Android throws Java.Lang.IllegalStateException for a call in the wrong state, while here
        /// it is an InvalidOperationException that carries that name in its message.
        /// </summary>
        static void Estado(bool valido)
        {
            if (!valido)
                throw new InvalidOperationException("MediaPlayer: IllegalStateException");
        }
    }
}
