/*
 * Integration tests for the ChefWeb sales and cash-closing import routes. Each test starts the
 * remote-service process with sample data redated to today, hosts the API against it, calls routes
 * and checks the database. The tests cover storing sales per store, closings with their items,
 * repeat calls storing nothing new, a sales run resuming from its store's last stored sale, and a
 * 400 carrying the connection error when nothing listens. DeHoje, ConfereVendas and
 * ConfereFechamentos are internal so GeralTests can reuse them.
 */
using System;
using System.Linq;
using System.Net;
using System.Text.Json.Nodes;
using APICalsarex.Dominio.Entidades.ChefWeb;
using APICalsarex.Repositorio;
using APICalsarex.Repositorio.Repositorios.ChefWeb;
using APICalsarex.Tests.Apoio;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace APICalsarex.Tests
{
    /// <summary>
    /// The ChefWeb sales and cash-closing endpoints against the stand-in.
    /// </summary>
    public class ChefWebTests
    {
        /// <summary>
        /// Keys in the data file under which the service serves sales and closings.
        /// </summary>
        private const string Vendas = "CapaVenda/ListPorDataIntegracaoChefWeb";
        private const string Fechamentos = "FechamentoCaixa/ObterFechamentoCaixa";

        /// <summary>
        /// The first six entries are the per-store sales routes; the last is the closings route.
        /// </summary>
        public static readonly string[] Rotas =
        {
            "api/CapaVenda/ListPorDataIntegracaoChefWeb/IGUATEMI", "api/CapaVenda/ListPorDataIntegracaoChefWeb/FSA",
            "api/CapaVenda/ListPorDataIntegracaoChefWeb/SSA", "api/CapaVenda/ListPorDataIntegracaoChefWeb/NORTE",
            "api/CapaVenda/ListPorDataIntegracaoChefWeb/BELAVISTA", "api/CapaVenda/ListPorDataIntegracaoChefWeb/MANAIRA",
            "apiFechamentoCaixa/ObterFechamentoCaixa",
        };

        [Fact]
        public void EverySalesRouteStoresTheSalesOfItsStore()
        {
            var dados = DeHoje();
            using var servico = new ServicoRemoto(dados);
            using var programa = new Programa(servico.Url);

            // Take(6) calls only the sales routes.
            foreach (var rota in Rotas.Take(6))
                Assert.Equal(HttpStatusCode.OK, programa.Get(rota).StatusCode);

            using var contexto = programa.Contexto();
            ConfereVendas(contexto, dados);
        }

        [Fact]
        public void TheClosingsRouteStoresTheClosingsWithTheirItems()
        {
            var dados = DeHoje();
            using var servico = new ServicoRemoto(dados);
            using var programa = new Programa(servico.Url);

            Assert.Equal(HttpStatusCode.OK, programa.Get("apiFechamentoCaixa/ObterFechamentoCaixa").StatusCode);

            using var contexto = programa.Contexto();
            ConfereFechamentos(contexto, dados);
        }

        [Fact]
        public void SecondCallsStoreNothingMore()
        {
            using var servico = new ServicoRemoto(DeHoje());
            using var programa = new Programa(servico.Url);
            foreach (var rota in Rotas)
                programa.Get(rota);
            // Baseline taken after one full pass over every route, closings included.
            var antes = programa.TotalDeRegistros();

            foreach (var rota in Rotas)
                programa.Get(rota);

            Assert.Equal(antes, programa.TotalDeRegistros());
        }

        [Fact]
        public void ASalesRunWalksEachDaySinceTheLastStoredSaleOfItsStore()
        {
            var dados = DeHoje();
            var vendas = dados[Vendas].AsArray();
            // The sample must hold at least two sales of store code 2; they move to three days ago
            // and one day ago at 10:00, and the first sale of store 3 moves to two days ago.
            var doisDaLoja = vendas.Where(x => (int)x["Loja"]["Codigo"] == 2).ToList();
            doisDaLoja[0]["DataMovimento"] = DateTime.Today.AddDays(-3).AddHours(10).ToString("s");
            doisDaLoja[1]["DataMovimento"] = DateTime.Today.AddDays(-1).AddHours(10).ToString("s");
            vendas.First(x => (int)x["Loja"]["Codigo"] == 3)["DataMovimento"] = DateTime.Today.AddDays(-2).AddHours(10).ToString("s");
            using var servico = new ServicoRemoto(dados);
            using var programa = new Programa(servico.Url);
            // Starts the host before the context is used directly, so the app's startup has run
            // against the file first.
            programa.CreateClient();
            using (var contexto = programa.Contexto())
            {
                var repositorio = new VendaChefWebRepositorio(contexto);
                // This IGUATEMI sale three days ago at 08:00 is the last stored sale the run
                // starts from.
                repositorio.Adicionar(new VendaChefWeb { Loja = new LojaChefWeb { Nome = "SAL E BRASA IGUATEMI" }, DataMovimento = DateTime.Today.AddDays(-3).AddHours(8) });
                // A later sale of another store must not move this store's start.
                repositorio.Adicionar(new VendaChefWeb { Loja = new LojaChefWeb { Nome = "SB GRILL FSA" }, DataMovimento = DateTime.Today.AddDays(-1).AddHours(8) });
            }

            Assert.Equal(HttpStatusCode.OK, programa.Get("api/CapaVenda/ListPorDataIntegracaoChefWeb/IGUATEMI").StatusCode);

            using var depois = programa.Contexto();
            // Ordered by date: the seeded IGUATEMI sale (−3 days 08:00, no key), store 2's first
            // sale (−3 days 10:00), the seeded FSA sale (−1 day 08:00, no key), store 2's second
            // sale (−1 day 10:00); store 3's sale two days ago is absent.
            Assert.Equal(
                new[] { null, doisDaLoja[0]["ChaveSefaz"].ToString(), null, doisDaLoja[1]["ChaveSefaz"].ToString() },
                depois.Set<VendaChefWeb>().OrderBy(x => x.DataMovimento).Select(x => x.ChaveSefaz).ToList());
        }

        [Fact]
        public void WithTheServiceDownEveryEndpointAnswers400WithTheError()
        {
            // A free port with nothing listening, so every remote call is refused.
            using var programa = new Programa("http://127.0.0.1:" + ServicoRemoto.PortaLivre() + "/");

            foreach (var rota in Rotas)
            {
                var resposta = programa.Get(rota);
                Assert.Equal(HttpStatusCode.BadRequest, resposta.StatusCode);
                // The body carries the text of the refused connection.
                Assert.Contains("Connection refused", resposta.Content.ReadAsStringAsync().Result);
            }
        }

        /// <summary>
        /// The sample data, with every sale and closing dated today.
        /// </summary>
        internal static JsonObject DeHoje()
        {
            // Every date becomes today at 09:00 in the sortable "s" format, such as
            // 2000-01-02T09:00:00.
            var dados = ServicoRemoto.Amostra();
            foreach (var venda in dados[Vendas].AsArray())
                venda["DataMovimento"] = DateTime.Today.AddHours(9).ToString("s");
            foreach (var fechamento in dados[Fechamentos].AsArray())
                fechamento["DataCaixa"] = DateTime.Today.AddHours(9).ToString("s");
            return dados;
        }

        /// <summary>
        /// Each store holds the served sales of its code, with all their parts.
        /// </summary>
        internal static void ConfereVendas(APICalsarexContexto contexto, JsonObject dados)
        {
            // Groups served sales by store name and pairs them with that store's stored sales by
            // position, so stored rows must come back in served order.
            foreach (var loja in dados[Vendas].AsArray().GroupBy(x => x["Loja"]["Nome"].ToString()))
            {
                var guardadas = Programa.Completos<VendaChefWeb>(contexto).Where(x => x.Loja.Nome == loja.Key).ToList();
                Assert.Equal(loja.Count(), guardadas.Count);
                foreach (var (servida, guardada) in loja.Zip(guardadas))
                    Programa.Confere(servida.AsObject(), guardada);
            }
        }

        internal static void ConfereFechamentos(APICalsarexContexto contexto, JsonObject dados)
        {
            var servidos = dados[Fechamentos].AsArray();
            // Paired with the served closings by position, so rows must come back in served order.
            var guardados = Programa.Completos<FechamentoChefWeb>(contexto).ToList();
            Assert.Equal(servidos.Count, guardados.Count);
            foreach (var (servido, guardado) in servidos.Zip(guardados))
                Programa.Confere(servido.AsObject(), guardado);
        }
    }
}
