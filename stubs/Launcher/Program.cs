// Stand-in for the host's part of running the app: creates the Android device, launches the head's MainLauncher
// activity as Android does, then prints the screen after each command read from standard input, until `sair` or
// the end of input. Events (alerts, opened addresses, sounds, services) are printed as they happen.
// dotnet run --project stubs/Launcher [-- --limpar]   (--limpar: clear the app's data first)
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Android;

namespace Launcher
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string dados = Path.Combine(Path.GetTempPath(), "belvetix-aparelho");
            if (args.Contains("--limpar") && Directory.Exists(dados))
                Directory.Delete(dados, true);
            using (var aparelho = new Aparelho(dados))
            {
                aparelho.Evento += e => Console.WriteLine("» " + e);
                aparelho.AbrirApp(Assembly.Load("BelveTix.Droid"));
                Console.Write(aparelho.LerTela());
                string linha;
                while ((linha = Console.ReadLine()) != null && linha.Trim() != "sair")
                {
                    if (linha.Trim().Length == 0)
                        continue;
                    Console.WriteLine("> " + linha.Trim());
                    string resposta = aparelho.Executar(linha);
                    if (resposta != null)
                        Console.WriteLine(resposta);
                    Console.Write(aparelho.LerTela());
                }
            }
        }
    }
}
