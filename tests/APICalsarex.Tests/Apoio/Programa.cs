/*
 * Hosts the API in process for tests, each instance with its own SQLite file in the temp folder
 * and with every remote base URL rewritten to addresses given by the test. Tests drive endpoints
 * with Get, then open a context on the same file with Contexto to inspect what was stored.
 * TotalDeRegistros counts rows across all mapped tables. Completos builds a query that eagerly
 * loads every navigation path found by Caminhos, and Confere walks served JSON against a stored
 * entity. Dispose clears SQLite's connection pools before deleting the file, so no pooled
 * connection still holds it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Nodes;
using APICalsarex.Repositorio;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.Extensions.Configuration;
using Xunit;

namespace APICalsarex.Tests.Apoio
{
    /// <summary>
    /// The program as Program.cs builds it, with a database of its own and every remote address
    /// pointed at the given stand-ins (stores named in lojas at theirs, the others at varejoFacil),
    /// and the settings of ajustes.
    /// </summary>
    public class Programa : WebApplicationFactory<Program>
    {
        /// <summary>
        /// A GUID-named file per instance, so tests running side by side never share a database.
        /// </summary>
        private readonly string _banco = Path.Combine(Path.GetTempPath(), "apicalsarex-" + Guid.NewGuid().ToString("N") + ".db");
        private readonly string _varejoFacil;
        private readonly string _chefWeb;
        private readonly IDictionary<string, string> _lojas;
        private readonly IDictionary<string, string> _ajustes;

        public Programa(string varejoFacil, string chefWeb = null, IDictionary<string, string> lojas = null, IDictionary<string, string> ajustes = null)
        {
            _varejoFacil = varejoFacil;
            // Without a URL of its own, ChefWeb is served from the same address as the retail
            // service.
            _chefWeb = chefWeb ?? varejoFacil;
            _lojas = lojas ?? new Dictionary<string, string>();
            _ajustes = ajustes ?? new Dictionary<string, string>();
        }

        protected override void ConfigureWebHost(IWebHostBuilder builder)
        {
            builder.ConfigureAppConfiguration((contexto, configuracao) =>
            {
                // The connection string and ChefWeb URL are set for every instance; the caller
                // cannot leave them at the app's own values except through ajustes.
                var ajustes = new Dictionary<string, string>
                {
                    ["ConnectionStrings:APICalsarex"] = "Data Source=" + _banco,
                    ["ChefWeb:UrlBase"] = _chefWeb + "chefwebapi/api/",
                };
                // Builds the configuration loaded so far to learn which store keys exist under
                // VarejoFacil, then overrides each one: a store named in _lojas gets its own URL,
                // every other gets _varejoFacil, and "api/" is appended; loja.Path is the full
                // key, such as "VarejoFacil:JOQUEI_CE".
                foreach (var loja in configuracao.Build().GetSection("VarejoFacil").GetChildren())
                    ajustes[loja.Path] = (_lojas.TryGetValue(loja.Key, out var url) ? url : _varejoFacil) + "api/";
                // Applied last, so caller settings win over the database and URL values above.
                foreach (var ajuste in _ajustes)
                    ajustes[ajuste.Key] = ajuste.Value;
                // Added after the app's own sources, these in-memory values take precedence over
                // them.
                configuracao.AddInMemoryCollection(ajustes);
            });
        }

        public HttpResponseMessage Get(string rota)
        {
            // Blocks on the async call; each call makes a new client against the one test server,
            // which the first CreateClient starts.
            return CreateClient().GetAsync(rota).Result;
        }

        public APICalsarexContexto Contexto()
        {
            return Contexto(_banco);
        }

        public int TotalDeRegistros()
        {
            return TotalDeRegistros(_banco);
        }

        public static APICalsarexContexto Contexto(string banco)
        {
            // Opens the file directly, outside the app's container, so it also works on a file
            // written by a separate process.
            return new APICalsarexContexto(new DbContextOptionsBuilder<APICalsarexContexto>().UseSqlite("Data Source=" + banco).Options);
        }

        /// <summary>
        /// Every stored row of every table, to tell whether a call stored anything.
        /// </summary>
        public static int TotalDeRegistros(string banco)
        {
            using var contexto = Contexto(banco);
            var conexao = contexto.Database.GetDbConnection();
            // Opened by hand because the raw commands below run outside EF, which opens the
            // connection only for its own queries.
            conexao.Open();
            return contexto.Model.GetEntityTypes().Sum(tipo =>
            {
                using var comando = conexao.CreateCommand();
                // Quoted so a table name with mixed case or a reserved word still parses.
                comando.CommandText = "SELECT COUNT(*) FROM \"" + tipo.GetTableName() + "\"";
                return Convert.ToInt32(comando.ExecuteScalar());
            });
        }

        /// <summary>
        /// The stored records of T, with everything they hold.
        /// </summary>
        public static IQueryable<T> Completos<T>(APICalsarexContexto contexto) where T : class
        {
            // Folds every navigation path into one Include each, so paths "A" and "A.B" load the
            // whole graph below T.
            return Caminhos(contexto.Model.FindEntityType(typeof(T)), "").Aggregate(contexto.Set<T>().AsQueryable(), (consulta, caminho) => consulta.Include(caminho));
        }

        /// <summary>
        /// Each member the service served holds the same value in the stored record; lists hold as
        /// many items, and served objects are compared in turn. A child's id is the database's own.
        /// </summary>
        public static void Confere(JsonObject servido, object guardado, bool raiz = true)
        {
            // Serializing the entity gives member names to match against the served names,
            // ignoring case; served members the entity lacks are skipped.
            var json = JsonSerializer.SerializeToNode(guardado).AsObject();
            foreach (var (nome, valor) in servido)
            {
                var campo = json.FirstOrDefault(x => string.Equals(x.Key, nome, StringComparison.OrdinalIgnoreCase));
                // Below the root, ids are skipped because stored children carry ids the database
                // generated, not the served ones.
                if (campo.Key == null || (!raiz && nome == "id"))
                    continue;
                // Arrays compare counts and then items by position, objects recurse into the
                // matching property, and anything else must be deep-equal to the serialized stored
                // value.
                if (valor is JsonArray lista)
                {
                    // Lists are read from the entity by reflection so items can be paired with the
                    // served ones in stored order.
                    var guardados = guardado.GetType().GetProperty(campo.Key).GetValue(guardado) as IEnumerable;
                    var itens = guardados.Cast<object>().ToList();
                    Assert.Equal(lista.Count, itens.Count);
                    for (var i = 0; i < lista.Count; i++)
                        if (lista[i] is JsonObject item)
                            Confere(item, itens[i], false);
                }
                else if (valor is JsonObject objeto)
                    Confere(objeto, guardado.GetType().GetProperty(campo.Key).GetValue(guardado), false);
                else
                    Assert.True(JsonNode.DeepEquals(valor, campo.Value), $"{nome}: served {valor?.ToJsonString()}, stored {campo.Value?.ToJsonString()}");
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Pools are cleared after the host is disposed, otherwise a pooled connection could
            // still hold the file open.
            SqliteConnection.ClearAllPools();
            File.Delete(_banco);
        }

        /// <summary>
        /// Depth-first over navigations, yielding each path before its extensions, so "A" comes
        /// before "A.B".
        /// </summary>
        private static IEnumerable<string> Caminhos(IEntityType tipo, string prefixo)
        {
            foreach (var navegacao in tipo.GetNavigations())
            {
                yield return prefixo + navegacao.Name;
                foreach (var caminho in Caminhos(navegacao.TargetEntityType, prefixo + navegacao.Name + "."))
                    yield return caminho;
            }
        }
    }
}
