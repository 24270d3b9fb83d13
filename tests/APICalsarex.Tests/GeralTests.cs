/*
 * Tests the api/GERAL route, which keeps running every import while the app lives. The first test
 * runs the built API as a separate process, configured on its command line to send ChefWeb and
 * every store to one remote-service process. It calls GERAL without awaiting and polls the SQLite
 * file until all imports are present. It then adds a closing to the served data and waits for a
 * later pass to store just that closing and its items. The second test hosts the API against an
 * unused port and expects a 400.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using APICalsarex.Dominio.Entidades.ChefWeb;
using APICalsarex.Tests.Apoio;
using Microsoft.Data.Sqlite;
using Xunit;

namespace APICalsarex.Tests
{
    /// <summary>
    /// GET api/GERAL runs every import in turn, for as long as the program runs.
    /// </summary>
    public class GeralTests
    {
        [Fact]
        public void GeralImportsEverythingAndKeepsGoingWithoutStoringTwice()
        {
            var dados = ChefWebTests.DeHoje();
            using var servico = new ServicoRemoto(dados);
            // The API runs in its own process here, so the test makes and deletes its own database
            // file.
            var banco = Path.Combine(Path.GetTempPath(), "apicalsarex-" + Guid.NewGuid().ToString("N") + ".db");
            var url = "http://127.0.0.1:" + ServicoRemoto.PortaLivre() + "/";
            // Started in src, which ASP.NET Core takes as the content root by default.
            var inicio = new ProcessStartInfo("dotnet") { UseShellExecute = false, WorkingDirectory = Path.Combine(ServicoRemoto.Raiz, "src") };
            inicio.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory.Replace(Path.Combine("tests", "APICalsarex.Tests"), "src"), "APICalsarex.dll"));
            // Each store gets its own VarejoFacil key, all pointing at the one service.
            foreach (var argumento in new[] { "--environment", "Development", "--urls", url, "--Logging:LogLevel:Default=Warning",
                         "--ConnectionStrings:APICalsarex=Data Source=" + banco, "--ChefWeb:UrlBase=" + servico.Url + "chefwebapi/api/" }
                         .Concat(ImportacaoLojaTests.Lojas.Select(loja => $"--VarejoFacil:{loja}={servico.Url}api/")))
                inicio.ArgumentList.Add(argumento);
            using var programa = Process.Start(inicio);
            try
            {
                ServicoRemoto.EsperarResposta(url);
                // No timeout, since the GERAL request stays open while passes go on.
                using var cliente = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
                // Left running on purpose; the task is checked later to show the loop has not
                // ended.
                var geral = cliente.GetAsync(url + "api/GERAL");

                // Retried until every import has reached the database.
                Esperar(() =>
                {
                    using var contexto = Programa.Contexto(banco);
                    ImportacaoLojaTests.ConfereImportacao(contexto, dados, "GERAL");
                    ChefWebTests.ConfereVendas(contexto, dados);
                    ChefWebTests.ConfereFechamentos(contexto, dados);
                });
                // Baseline once the first full pass is stored.
                var antes = Programa.TotalDeRegistros(banco);

                // A closing served from now on is stored by a later pass, which must store nothing else.
                var novo = dados["FechamentoCaixa/ObterFechamentoCaixa"][0].DeepClone();
                // A copy of the first closing, items included, with only its CNPJ changed so it
                // can be found.
                novo["CNPJ"] = "55444333000122";
                dados["FechamentoCaixa/ObterFechamentoCaixa"].AsArray().Add(novo);
                servico.Gravar(dados);
                Esperar(() =>
                {
                    using var contexto = Programa.Contexto(banco);
                    Assert.Contains(contexto.Set<FechamentoChefWeb>(), x => x.CNPJ == "55444333000122");
                });

                // Still pending, so GERAL kept going after the first pass.
                Assert.False(geral.IsCompleted);
                // Exactly one closing row plus one row per item: with three items the total is
                // antes + 4, so nothing else was stored twice.
                Assert.Equal(antes + 1 + novo["Itens"].AsArray().Count, Programa.TotalDeRegistros(banco));
            }
            finally
            {
                // Runs even when an assertion fails, so the process never outlives the test; pools
                // are cleared before the file is deleted.
                programa.Kill(true);
                programa.WaitForExit();
                SqliteConnection.ClearAllPools();
                File.Delete(banco);
            }
        }

        [Fact]
        public void GeralAnswersAnErrorWhenAnImportCannotSignIn()
        {
            using var programa = new Programa("http://127.0.0.1:" + ServicoRemoto.PortaLivre() + "/");

            // The API is pointed at a free port where nothing listens, so the first import cannot
            // sign in.
            Assert.Equal(HttpStatusCode.BadRequest, programa.Get("api/GERAL").StatusCode);
        }

        private static void Esperar(Action confere)
        {
            // Up to 601 tries 200 ms apart, about two minutes; any exception, assertion failures
            // included, is retried, and the last one propagates.
            for (var tentativa = 0; ; tentativa++)
            {
                try
                {
                    confere();
                    return;
                }
                catch (Exception) when (tentativa < 600)
                {
                    Thread.Sleep(200);
                }
            }
        }
    }
}
