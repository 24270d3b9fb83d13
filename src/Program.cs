/*
 * Starts the web API: registers MVC controllers, AutoMapper, one EF Core context on a SQLite
 * database and the repositories behind their interfaces, creates the database if it is absent,
 * then serves the controllers until shutdown. Controllers receive repositories by interface, and
 * all repositories of one request share that request's context.
 */
using APICalsarex.Dominio.Contratos;
using APICalsarex.Repositorio;
using APICalsarex.Repositorio.Repositorios.ChefWeb;
using APICalsarex.Repositorio.Repositorios.VarejoFacil;
using Microsoft.AspNetCore.Builder;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace APICalsarex
{
    public class Program
    {
        public static void Main(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Services.AddControllers();
            // Scans the assembly holding Program for AutoMapper profiles, so a new profile there
            // is picked up without registering it.
            builder.Services.AddAutoMapper(typeof(Program));
            builder.Services.AddDbContext<APICalsarexContexto>(options =>
                options.UseSqlite(builder.Configuration.GetConnectionString("APICalsarex")));

            // Scoped, like the context itself, so within one request all repositories use one
            // context; SaveChanges in one of them also writes whatever the others have tracked.
            builder.Services.AddScoped<IAssinanteRepositorio, AssinanteRepositorio>();
            builder.Services.AddScoped<IDevolucaoRepositorio, DevolucaoRepositorio>();
            builder.Services.AddScoped<ICategoriaFinanceiraRepositorio, CategoriaFinanceiraRepositorio>();
            builder.Services.AddScoped<IPagamentoRepositorio, PagamentoRepositorio>();
            builder.Services.AddScoped<IRecebimentoRepositorio, RecebimentoRepositorio>();
            builder.Services.AddScoped<IDevolucaoCupomRepositorio, DevolucaoCupomRepositorio>();
            builder.Services.AddScoped<ILojaRepositorio, LojaRepositorio>();
            builder.Services.AddScoped<IPrecoRepositorio, PrecoRepositorio>();
            builder.Services.AddScoped<IGeneroRepositorio, GeneroRepositorio>();
            builder.Services.AddScoped<ICustoRepositorio, CustoRepositorio>();
            builder.Services.AddScoped<IProdutoRepositorio, ProdutoRepositorio>();
            builder.Services.AddScoped<ISecaoRepositorio, SecaoRepositorio>();
            builder.Services.AddScoped<IGrupoRepositorio, GrupoRepositorio>();
            builder.Services.AddScoped<ISubGrupoRepositorio, SubGrupoRepositorio>();
            builder.Services.AddScoped<ISetorRepositorio, SetorRepositorio>();
            builder.Services.AddScoped<IVendaRepositorio, VendaRepositorio>();
            builder.Services.AddScoped<IVendaChefWebRepositorio, VendaChefWebRepositorio>();
            builder.Services.AddScoped<IFechamentoChefWebRepositorio, FechamentoChefWebRepositorio>();

            var app = builder.Build();
            using (var scope = app.Services.CreateScope())
            {
                // Runs in a scope because the context is scoped. EnsureCreated builds the schema
                // only when the database is absent or has no tables; an existing database with
                // tables is left untouched, so later model changes do not reach it.
                scope.ServiceProvider.GetRequiredService<APICalsarexContexto>().Database.EnsureCreated();
            }

            app.MapControllers();
            app.Run();
        }
    }
}
