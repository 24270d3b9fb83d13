/*
 * Integration tests for the per-store retail import routes, api/APIVarejoFacil followed by a store
 * key, each run against a remote-service process. Lojas lists the store keys, which are also the
 * VarejoFacil configuration keys Programa rewrites. ConfereImportacao, reused by GeralTests, finds
 * the subscriber by CNPJ and checks every served collection against that subscriber's stored
 * records, then checks the document numbers copied onto sales. Tests rewrite the served data
 * between calls so that each route imports as its own subscriber, a step fails, the subscriber or
 * sign-in is missing, and repeat calls and served ids can be checked.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.Json.Nodes;
using APICalsarex.Dominio.Entidades.VarejoFacil;
using APICalsarex.Repositorio;
using APICalsarex.Tests.Apoio;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace APICalsarex.Tests
{
    /// <summary>
    /// GET api/APIVarejoFacil&lt;STORE&gt; against the stand-in of the retail service.
    /// </summary>
    public class ImportacaoLojaTests
    {
        /// <summary>
        /// Each name is both the route suffix and the configuration key under VarejoFacil.
        /// </summary>
        public static readonly string[] Lojas =
        {
            "SHOPP_DOCA_BOULEVARD_PA", "EXTRA_PARALELA", "SHOPPING_BELA_VISTA", "MELVORIO", "SHOPPING_PARALELA",
            "SHOPPING_CENTER_LAPA", "DORTEZA_JD_SE", "SHOPPING_RIO_MAR_SE", "PATIO_SHOPPING_MACEIO_AL", "PARQUE_SHOP_MACEIO_AL",
            "SHOPPING_GUARARAPES_PE", "SHOPPING_RECIFE_PE", "SHOPPING_PAULISTA_PE", "SHOPPING_TORVARO_PE", "SHOPPING_FENVITEC_OLINDA_PE",
            "SHOPPING_LORVALOR_PE", "TALDEMEX_CAMPINA_GRANDE_PB", "SYREVEX_SHOPPING_PB", "NATAL_SHOPPING_RN", "SHOPPING_RIO_MAR_CE",
            "OFF_OUTLET_CE", "JOQUEI_CE", "IMPERATRIZ_SHOPPING_MA", "PATIO_NORTE_SAO_LUIS_MA", "SHOPPING_RIO_POTY_PI",
        };

        [Fact]
        public void EveryStoreRouteStoresAllTheServiceServes()
        {
            // One subscriber a route, so that each route's own code imports into the same database.
            // A store without its location list and a sale with cents are stored like the others.
            var dados = ServicoRemoto.Amostra();
            // The third served store loses its locaisDaLojaId member.
            dados["pessoa/lojas"][2].AsObject().Remove("locaisDaLojaId");
            // A sale value with cents.
            dados["venda/cupons-fiscais"][0]["valor"] = 112.5;
            using var servico = new ServicoRemoto(dados);
            using var programa = new Programa(servico.Url);
            for (var i = 0; i < Lojas.Length; i++)
            {
                // Each route imports under a new subscriber id and CNPJ, such as 11222333000100
                // for the first store and 11222333000124 for the last, so every check reads only
                // its own rows.
                dados["assinante"]["id"] = "assinante " + i;
                dados["assinante"]["cnpj"] = (11222333000100 + i).ToString();
                servico.Gravar(dados);

                // Rewritten before the call, since the service reads the file on each request.
                Assert.Equal(HttpStatusCode.OK, programa.Get("api/APIVarejoFacil" + Lojas[i]).StatusCode);

                using var contexto = programa.Contexto();
                ConfereImportacao(contexto, dados, Lojas[i]);
            }
        }

        [Fact]
        public void AFailedStepIsAnsweredAsAnErrorAfterTheOtherSteps()
        {
            // The sales step can't read this store document as a number; the steps before it store.
            var dados = ServicoRemoto.Amostra();
            // A formatted store document, with dots, slash and dash.
            dados["pessoa/lojas"][0]["numeroDoDocumento"] = "11.222.333/0001-02";
            using var servico = new ServicoRemoto(dados);
            using var programa = new Programa(servico.Url);
            for (var i = 0; i < Lojas.Length; i++)
            {
                dados["assinante"]["id"] = "assinante " + i;
                dados["assinante"]["cnpj"] = (11222333000100 + i).ToString();
                servico.Gravar(dados);

                var resposta = programa.Get("api/APIVarejoFacil" + Lojas[i]);

                Assert.Equal(HttpStatusCode.BadRequest, resposta.StatusCode);
                // The body names the value that failed.
                Assert.Contains("11.222.333/0001-02", resposta.Content.ReadAsStringAsync().Result);
                using var contexto = programa.Contexto();
                // Products are still stored for this subscriber, so the failing step did not undo
                // the earlier ones.
                Assert.Equal(dados["produto/produtos"].AsArray().Count, contexto.Set<Produto>().Count(x => x.assinante.cnpj == dados["assinante"]["cnpj"].ToString()));
            }
        }

        [Fact]
        public void WithoutItsSubscriberOrItsSignInARouteStoresNothing()
        {
            var semAssinante = ServicoRemoto.Amostra();
            // Served data without a subscriber; these routes answer 400.
            semAssinante.Remove("assinante");
            using var servico = new ServicoRemoto(semAssinante);
            using var programa = new Programa(servico.Url);
            using var outro = new ServicoRemoto(ServicoRemoto.Amostra());
            // A second host whose VarejoFacilSenha setting is overridden for every store; its
            // routes answer 500.
            using var semSenha = new Programa(outro.Url, ajustes: Lojas.ToDictionary(loja => "VarejoFacilSenha:" + loja, loja => ""));

            foreach (var loja in Lojas)
            {
                Assert.Equal(HttpStatusCode.BadRequest, programa.Get("api/APIVarejoFacil" + loja).StatusCode);
                Assert.Equal(HttpStatusCode.InternalServerError, semSenha.Get("api/APIVarejoFacil" + loja).StatusCode);
            }
            // Neither kind of failure leaves any row behind.
            Assert.Equal(0, programa.TotalDeRegistros());
            Assert.Equal(0, semSenha.TotalDeRegistros());
        }

        [Fact]
        public void ASecondCallStoresNothingMore()
        {
            using var servico = new ServicoRemoto(ServicoRemoto.Amostra());
            using var programa = new Programa(servico.Url);
            programa.Get("api/APIVarejoFacilJOQUEI_CE");
            // Baseline after the first import of one store.
            var antes = programa.TotalDeRegistros();

            programa.Get("api/APIVarejoFacilJOQUEI_CE");

            Assert.Equal(antes, programa.TotalDeRegistros());
        }

        [Fact]
        public void TwoSubscribersWithTheSameRemoteIdsFitInOneDatabase()
        {
            var outro = ServicoRemoto.Amostra();
            // Only the subscriber differs, so both services serve the same remote ids for every
            // other record.
            outro["assinante"]["id"] = "200";
            outro["assinante"]["cnpj"] = "99888777000166";
            using var primeiro = new ServicoRemoto(ServicoRemoto.Amostra());
            using var segundo = new ServicoRemoto(outro);
            // Only NATAL_SHOPPING_RN is sent to the second service; JOQUEI_CE uses the first.
            using var programa = new Programa(primeiro.Url, lojas: new Dictionary<string, string> { ["NATAL_SHOPPING_RN"] = segundo.Url });

            programa.Get("api/APIVarejoFacilJOQUEI_CE");
            programa.Get("api/APIVarejoFacilNATAL_SHOPPING_RN");

            using var contexto = programa.Contexto();
            // Both subscribers' records must be complete side by side, so remote ids are kept
            // apart per subscriber.
            ConfereImportacao(contexto, ServicoRemoto.Amostra(), "JOQUEI_CE");
            ConfereImportacao(contexto, outro, "NATAL_SHOPPING_RN");
        }

        [Fact]
        public void SubgroupsStoresAndReceiptsKeepTheServedIds()
        {
            var dados = ServicoRemoto.Amostra();
            using var servico = new ServicoRemoto(dados);
            using var programa = new Programa(servico.Url);

            programa.Get("api/APIVarejoFacilSHOPP_DOCA_BOULEVARD_PA");

            using var contexto = programa.Contexto();
            // Subgroups are stored in served order with their section, group and served id.
            Assert.Equal(
                dados["produto/subgrupos"].AsArray().Select(x => $"{x["secaoId"]}/{x["grupoId"]}/{x["id"]}"),
                contexto.Set<SubGrupo>().Select(x => $"{x.secaoId}/{x.grupoId}/{x.idVarejoFacil}").ToList());
            var loja = dados["pessoa/lojas"][0];
            // The store is looked up by its served id, kept as idVarejoFacil.
            var lojaGuardada = contexto.Set<Loja>().First(x => x.idVarejoFacil == loja["id"].ToString());
            Assert.Equal((int)loja["categoriaFinanceiraDeMultasPagasId"], lojaGuardada.categoriaFinanceiraDeMultasPagasId);
            Assert.Equal((int)loja["categoriaFinanceiraDeDescontosConcedidosId"], lojaGuardada.categoriaFinanceiraDeDescontosConcedidosId);
            // Finalizations of all receipts, flattened in served order, must match the stored ones
            // in database-id order, keeping each served id and finalizadoraId.
            Assert.Equal(
                dados["pdv/recebimentos"].AsArray().SelectMany(x => x["finalizacoes"].AsArray()).Select(x => $"{x["id"]}:{x["finalizadoraId"]}"),
                contexto.Set<FinalizacaoRecebimento>().OrderBy(x => x.id).Select(x => $"{x.FinalizacaoRecebimentoId}:{x.finalizadoraId}").ToList());
        }

        /// <summary>
        /// The subscriber of these data holds every record they serve, children and values included.
        /// </summary>
        internal static void ConfereImportacao(APICalsarexContexto contexto, JsonObject dados, string loja)
        {
            var cnpj = dados["assinante"]["cnpj"].ToString();
            // Single requires exactly one subscriber with this CNPJ.
            var assinante = contexto.Set<Assinante>().Single(x => x.cnpj == cnpj);
            Programa.Confere(dados["assinante"].AsObject(), assinante);
            // The served subscriber id is kept as idVarejoFacil.
            Assert.Equal(dados["assinante"]["id"].ToString(), assinante.idVarejoFacil);

            ConfereColecao<Devolucao>(contexto, dados, "financeiro/motivos-devolucao", cnpj, loja);
            ConfereColecao<CategoriaFinanceira>(contexto, dados, "financeiro/categorias", cnpj, loja);
            ConfereColecao<Pagamento>(contexto, dados, "pdv/pagamentos", cnpj, loja);
            ConfereColecao<Recebimento>(contexto, dados, "pdv/recebimentos", cnpj, loja);
            ConfereColecao<DevolucaoCupom>(contexto, dados, "pdv/trocas-devolucoes", cnpj, loja);
            ConfereColecao<Loja>(contexto, dados, "pessoa/lojas", cnpj, loja);
            ConfereColecao<Preco>(contexto, dados, "produto/precos", cnpj, loja);
            ConfereColecao<Genero>(contexto, dados, "produto/generos", cnpj, loja);
            ConfereColecao<Custo>(contexto, dados, "produto/custos", cnpj, loja);
            ConfereColecao<Produto>(contexto, dados, "produto/produtos", cnpj, loja);
            ConfereColecao<Secao>(contexto, dados, "produto/secoes", cnpj, loja);
            ConfereColecao<Grupo>(contexto, dados, "produto/grupos", cnpj, loja);
            ConfereColecao<SubGrupo>(contexto, dados, "produto/subgrupos", cnpj, loja);
            ConfereColecao<Venda>(contexto, dados, "venda/cupons-fiscais", cnpj, loja);

            // Each sale carries the document numbers of its store and of the subscriber.
            var lojas = dados["pessoa/lojas"].AsArray().ToDictionary(x => int.Parse(x["id"].ToString()), x => long.Parse(x["numeroDoDocumento"].ToString()));
            // Each served store id maps to its document number parsed as a long; a sale whose
            // lojaId no served store has makes the lookup throw.
            Assert.All(contexto.Set<Venda>().Where(x => x.assinante.cnpj == cnpj).ToList(), venda =>
            {
                Assert.Equal(lojas[venda.lojaId], venda.lojaCNPJ);
                Assert.Equal(long.Parse(cnpj), venda.assinanteCNPJ);
            });
        }

        private static void ConfereColecao<T>(APICalsarexContexto contexto, JsonObject dados, string caminho, string cnpj, string loja) where T : class
        {
            // EF.Property reads the assinante navigation by name, so any T mapped with it is
            // filtered to this subscriber; records are then paired with the served ones by
            // position.
            var guardados = Programa.Completos<T>(contexto).Where(x => EF.Property<Assinante>(x, "assinante").cnpj == cnpj).ToList();
            var servidos = dados[caminho].AsArray();
            // The failure message names the store and the data key, such as "JOQUEI_CE
            // produto/produtos: served 3, stored 2".
            Assert.True(servidos.Count == guardados.Count, $"{loja} {caminho}: served {servidos.Count}, stored {guardados.Count}");
            for (var i = 0; i < servidos.Count; i++)
                Programa.Confere(servidos[i].AsObject(), guardados[i]);
        }
    }
}
