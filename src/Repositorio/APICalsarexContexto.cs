using System.Linq;
using APICalsarex.Dominio.Entidades.ChefWeb;
using APICalsarex.Dominio.Entidades.VarejoFacil;
using Microsoft.EntityFrameworkCore;

namespace APICalsarex.Repositorio
{
    public class APICalsarexContexto : DbContext
    {
        public APICalsarexContexto(DbContextOptions<APICalsarexContexto> options) : base(options)
        {
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // The records the importers store; their children join the model through their lists
            // and references.
            modelBuilder.Entity<Assinante>();
            modelBuilder.Entity<Devolucao>();
            modelBuilder.Entity<CategoriaFinanceira>();
            modelBuilder.Entity<Pagamento>();
            modelBuilder.Entity<Recebimento>();
            modelBuilder.Entity<DevolucaoCupom>();
            modelBuilder.Entity<Loja>();
            modelBuilder.Entity<Preco>();
            modelBuilder.Entity<Genero>();
            modelBuilder.Entity<Custo>();
            modelBuilder.Entity<Produto>();
            modelBuilder.Entity<Secao>();
            modelBuilder.Entity<Grupo>();
            modelBuilder.Entity<SubGrupo>();
            modelBuilder.Entity<Venda>();
            modelBuilder.Entity<VendaChefWeb>();
            modelBuilder.Entity<FechamentoChefWeb>();

            // The member the importer clears before saving is the key the database fills.
            modelBuilder.Entity<Recebimento>().HasKey(x => x.RecebimentoId);
            modelBuilder.Entity<FinalizacaoPagamento>().HasKey(x => x.id);
            modelBuilder.Entity<FinalizacaoRecebimento>().HasKey(x => x.id);
            modelBuilder.Entity<ItemRecebimento>().HasKey(x => x.id);
            modelBuilder.Entity<Componente>().HasKey(x => x.id);
            modelBuilder.Entity<ItemImpostoFederal>().HasKey(x => x.id);
            modelBuilder.Entity<ItemVenda>().HasKey(x => x.id);
            var comChaveDoImportador = new[] { typeof(Recebimento), typeof(FinalizacaoPagamento), typeof(FinalizacaoRecebimento),
                typeof(ItemRecebimento), typeof(Componente), typeof(ItemImpostoFederal), typeof(ItemVenda) };

            // Every other table gets a key column of its own: remote ids repeat between
            // subscribers, so none of them can be a key.
            foreach (var tipo in modelBuilder.Model.GetEntityTypes().Select(t => t.ClrType).Except(comChaveDoImportador).ToList())
            {
                modelBuilder.Entity(tipo).Property<int>("Chave");
                modelBuilder.Entity(tipo).HasKey("Chave");
            }

            // The produtoId of a component and the recebimentoId of a receipt item are the remote
            // service's, not links to their parents.
            modelBuilder.Entity<Produto>().HasMany(x => x.Componentes).WithOne().HasForeignKey("ProdutoChave");
            modelBuilder.Entity<Recebimento>().HasMany(x => x.itensRecebimento).WithOne().HasForeignKey("RecebimentoChave");
        }
    }
}
