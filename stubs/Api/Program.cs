// Stand-in for the app's web service, started by hand: dotnet run --project stubs/Api [-- <data file> [port]]
using System;
using System.IO;
using System.Threading;

namespace Api
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string arquivo = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "dados.json");
            int porta = args.Length > 1 ? int.Parse(args[1]) : 5080;
            using (var servico = new ServicoWeb(arquivo, porta))
            {
                Console.WriteLine($"Serviço em {servico.Url}/api/v1/ com os dados de {arquivo}");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
