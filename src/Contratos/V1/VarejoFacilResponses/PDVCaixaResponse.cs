/*
 * Holds one PDV caixa record: lojaId, numero, equipment serial, percentualLivreDaMFD, versao,
 * last-sale date and hour as strings, a hash, a visibility flag and a TipoFrenteLojaEnum.
 */
using APICalsarex.Dominio.Enumerados;

namespace APICalsarex.Contratos.V1.VarejoFacilResponses
{
    public class PDVCaixaResponse
    {
        public string id { get; set; }
        public string idExterno { get; set; }
        public int lojaId { get; set; }
        public string numero { get; set; }
        public string serieDoEquipamento { get; set; }
        public int percentualLivreDaMFD { get; set; }
        public string versao { get; set; }
        /// <summary>
        /// The date and hora are separate strings, so combining them needs parsing.
        /// </summary>
        public string dataDaUltimaVenda { get; set; }
        public string hora { get; set; }
        public string hashMd5DoPaf { get; set; }
        public bool visivelNoMonitoramento { get; set; }
        public TipoFrenteLojaEnum tipoFrenteLoja { get; set; }
    }
}
