// Stand-in for the two remote services the importer reads, the retail service (IAPIVarejoFacil)
// and ChefWeb (IAPIChefWeb), which cannot be reached from here. It serves the records of a JSON
// file (setting Dados, dados.json beside this project by default): one object whose keys are the
// remote paths and whose values are the items.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;

namespace ServicosRemotos
{
    public class Program
    {
        private static readonly ConcurrentDictionary<string, bool> Tokens = new ConcurrentDictionary<string, bool>();

        public static void Main(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            var app = builder.Build();
            var arquivo = Path.Combine(builder.Environment.ContentRootPath, app.Configuration["Dados"] ?? "dados.json");
            var tamanhoPagina = app.Configuration.GetValue("TamanhoPagina", 2);
            Func<JsonObject> dados = () => JsonNode.Parse(File.ReadAllText(arquivo)).AsObject();

            // Retail service: sign-in, the subscriber, and every collection paged by start and count.
            app.MapPost("/api/auth", (Credenciais usuario) =>
                string.IsNullOrEmpty(usuario.username) || string.IsNullOrEmpty(usuario.password)
                    ? Results.Unauthorized()
                    : Results.Ok(new { accessToken = NovoToken(), refreshToken = NovoToken() }));

            app.MapGet("/api/v1/assinante", () => Results.Ok(dados()["assinante"]));

            app.MapGet("/api/v1/{**caminho}", (HttpRequest request, string caminho, int? start, int? count) =>
            {
                if (!TokenValido(request.Headers.Authorization))
                    return Results.Unauthorized();

                var partes = caminho.Split('/');
                IEnumerable<JsonNode> itens;
                if (partes.Length == 4 && partes[0] == "produto" && partes[1] == "secoes" && partes[3] == "grupos")
                    itens = Itens(dados(), "produto/grupos").Where(x => x["secaoId"].ToString() == partes[2]);
                else if (partes.Length == 6 && partes[0] == "produto" && partes[1] == "secoes" && partes[5] == "subgrupos")
                    itens = Itens(dados(), "produto/subgrupos").Where(x => x["secaoId"].ToString() == partes[2] && x["grupoId"].ToString() == partes[4]);
                else
                    itens = Itens(dados(), caminho);

                var todos = itens.ToList();
                var inicio = start ?? 0;
                var pagina = todos.Skip(inicio).Take(count > 0 ? count.Value : tamanhoPagina).ToList();
                return Results.Ok(new { start = inicio, count = pagina.Count, total = todos.Count, items = pagina });
            });

            // ChefWeb: token, then sales of one store and closings of several, within [start, end).
            app.MapPost("/chefwebapi/api/Token/GerarToken", () => Results.Ok(new { Token = NovoToken(), Sucesso = true }));

            app.MapPost("/chefwebapi/api/CapaVenda/ListPorDataIntegracaoChefWeb", (PedidoVendas pedido) =>
                !TokenValido(pedido.Token)
                    ? Results.Unauthorized()
                    : Results.Ok(new
                    {
                        Vendas = Itens(dados(), "CapaVenda/ListPorDataIntegracaoChefWeb")
                            .Where(x => x["Loja"]["Codigo"].ToString() == pedido.CodigoLoja
                                && Entre(x["DataMovimento"], pedido.DataInicialIntegracaoChefWeb, pedido.DataFinalIntegracaoChefWeb))
                            .ToList()
                    }));

            app.MapPost("/chefwebapi/api/FechamentoCaixa/ObterFechamentoCaixa", (PedidoFechamentos pedido) =>
                !TokenValido(pedido.Token)
                    ? Results.Unauthorized()
                    : Results.Ok(new
                    {
                        Fechamentos = Itens(dados(), "FechamentoCaixa/ObterFechamentoCaixa")
                            .Where(x => pedido.Lojas.Contains((int)x["IdLoja"])
                                && Entre(x["DataCaixa"], pedido.DataInicial, pedido.DataFinal))
                            .ToList()
                    }));

            app.Run();
        }

        private static string NovoToken()
        {
            var token = Guid.NewGuid().ToString("N");
            Tokens[token] = true;
            return token;
        }

        private static bool TokenValido(string token)
        {
            return !string.IsNullOrEmpty(token) && Tokens.ContainsKey(token);
        }

        private static IEnumerable<JsonNode> Itens(JsonObject dados, string caminho)
        {
            return dados[caminho]?.AsArray() ?? Enumerable.Empty<JsonNode>();
        }

        private static bool Entre(JsonNode data, DateTime inicio, DateTime fim)
        {
            var valor = data.GetValue<DateTime>();
            return valor >= inicio && valor < fim;
        }
    }

    public class Credenciais
    {
        public string username { get; set; }
        public string password { get; set; }
    }

    public class PedidoVendas
    {
        public string Token { get; set; }
        public string CodigoLoja { get; set; }
        public DateTime DataInicialIntegracaoChefWeb { get; set; }
        public DateTime DataFinalIntegracaoChefWeb { get; set; }
    }

    public class PedidoFechamentos
    {
        public string Token { get; set; }
        public int[] Lojas { get; set; }
        public DateTime DataInicial { get; set; }
        public DateTime DataFinal { get; set; }
    }
}
