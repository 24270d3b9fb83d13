/*
 * A subgroup record keyed on a shadow Chave column; it counts as new only when its assinante has
 * none with the same idVarejoFacil and secaoId.
 */
namespace APICalsarex.Dominio.Entidades.VarejoFacil
{
    public class SubGrupo
    {
        public int id { get; set; }
        public string SubGrupoId { get; set; }
        public string idVarejoFacil { get; set; }
        public string idExterno { get; set; }
        public string descricao { get; set; }
        public int secaoId { get; set; }
        public int grupoId { get; set; }
        public Assinante assinante { get; set; }
    }
}
