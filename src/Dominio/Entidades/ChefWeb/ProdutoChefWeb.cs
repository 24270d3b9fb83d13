/*
 * Product data embedded in each ChefWeb item line: code, name and unit, with the group, subgroup
 * and NCM kept as plain strings rather than ids.
 */
namespace APICalsarex.Dominio.Entidades.ChefWeb
{
    public class ProdutoChefWeb
    {
        public int Codigo { get; set; }
        public string Nome { get; set; }
        public string Unidade { get; set; }
        public string Grupo { get; set; }
        public string SubGrupo { get; set; }
        public string NCM { get; set; }
    }
}
