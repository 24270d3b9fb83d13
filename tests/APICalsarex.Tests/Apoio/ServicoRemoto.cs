/*
 * Runs the ServicosRemotos project as a child dotnet process on a free loopback port, serving JSON
 * from a temp file that Gravar can rewrite mid-test. The constructor writes the data, picks a
 * port, starts the process and polls until it answers; Dispose kills the process tree and deletes
 * the file. Static helpers find the repository root by its solution file, read the sample data
 * shipped with ServicosRemotos, find free ports and wait for an endpoint to answer.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;

namespace APICalsarex.Tests.Apoio
{
    /// <summary>
    /// The stand-in of stubs/ServicosRemotos, started as its own process on a free loopback port and
    /// serving a data file of the test's. The file is read on every request, so a test may rewrite it.
    /// </summary>
    public sealed class ServicoRemoto : IDisposable
    {
        /// <summary>
        /// Found once per test run and shared by every instance.
        /// </summary>
        public static readonly string Raiz = AcharRaiz();

        private readonly Process _processo;

        public string Url { get; }
        public string Arquivo { get; } = Path.GetTempFileName();

        public ServicoRemoto(JsonObject dados)
        {
            // Written before the process starts, so the first request, the readiness poll
            // included, finds data.
            Gravar(dados);
            Url = "http://127.0.0.1:" + PortaLivre() + "/";
            // Swaps the test project's segment of the build output path for the ServicosRemotos
            // project's, so both must build into parallel folders.
            var dll = Path.Combine(AppContext.BaseDirectory.Replace(Path.Combine("tests", "APICalsarex.Tests"), Path.Combine("stubs", "ServicosRemotos")), "ServicosRemotos.dll");
            var inicio = new ProcessStartInfo("dotnet") { UseShellExecute = false };
            foreach (var argumento in new[] { dll, "--urls", Url, "--Dados", Arquivo, "--Logging:LogLevel:Default", "Warning" })
                inicio.ArgumentList.Add(argumento);
            _processo = Process.Start(inicio);
            // Blocks until the process accepts connections on the subscriber endpoint.
            EsperarResposta(Url + "api/v1/assinante");
        }

        /// <summary>
        /// The sample data that ships with the stand-in.
        /// </summary>
        public static JsonObject Amostra()
        {
            return JsonNode.Parse(File.ReadAllText(Path.Combine(Raiz, "stubs", "ServicosRemotos", "dados.json"))).AsObject();
        }

        public void Gravar(JsonObject dados)
        {
            File.WriteAllText(Arquivo, dados.ToJsonString());
        }

        public static int PortaLivre()
        {
            // Binding port 0 lets the operating system choose a free port, which is released at
            // once; tests also use it as an address where nothing listens.
            var escuta = new TcpListener(IPAddress.Loopback, 0);
            escuta.Start();
            var porta = ((IPEndPoint)escuta.LocalEndpoint).Port;
            escuta.Stop();
            return porta;
        }

        public static void EsperarResposta(string url)
        {
            using var cliente = new HttpClient();
            // Up to 301 attempts 100 ms apart, about 30 seconds; a refused connection surfaces
            // from .Result as AggregateException, and once tentativa reaches 300 the filter no
            // longer matches and it propagates. Any HTTP status counts as an answer.
            for (var tentativa = 0; ; tentativa++)
            {
                try
                {
                    cliente.GetAsync(url).Result.Dispose();
                    return;
                }
                catch (AggregateException) when (tentativa < 300)
                {
                    Thread.Sleep(100);
                }
            }
        }

        public void Dispose()
        {
            // Kill(true) ends the whole process tree, and waiting for exit before deleting means
            // the file is no longer in use.
            _processo.Kill(true);
            _processo.WaitForExit();
            File.Delete(Arquivo);
        }

        private static string AcharRaiz()
        {
            var pasta = new DirectoryInfo(AppContext.BaseDirectory);
            // Walks up from the output folder to the one holding APICalsarex.slnx; without such a
            // folder Parent ends as null and the loop throws.
            while (!File.Exists(Path.Combine(pasta.FullName, "APICalsarex.slnx")))
                pasta = pasta.Parent;
            return pasta.FullName;
        }
    }
}
