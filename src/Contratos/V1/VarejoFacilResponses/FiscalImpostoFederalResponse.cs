/*
 * Extends SetupClassResponse with a retencao int, an observacao, a TipoImpostoEnum tipoImposto and
 * four collections of rate rows, one for each of the classes ImpostoFederalGeral,
 * ImpostoFederalAtacado, ImpostoFederalSimples and ImpostoFederalVarejo. The four row classes
 * declare the same eleven members with the same types, but they share no base type or interface. A
 * list of one kind therefore cannot be assigned to a property of another, and copying between them
 * has to go member by member.
 */
using APICalsarex.Dominio.Enumerados;
using System.Collections.Generic;

namespace APICalsarex.Contratos.V1.VarejoFacilResponses
{
    public class FiscalImpostoFederalResponse: SetupClassResponse
    {
        

        /// <summary>
        /// An int, so a missing value and an explicit zero look the same.
        /// </summary>
        public int retencao { get; set; }
        public string observacao { get; set; }  
        public TipoImpostoEnum tipoImposto { get; set; }
        /// <summary>
        /// Null until set, so code reading any of the four collections must handle null as well as
        /// empty.
        /// </summary>
        public ICollection<ImpostoFederalGeral> impostoFederalGeral { get; set; }
        public ICollection<ImpostoFederalAtacado> impostoFederalAtacado { get; set; }
        public ICollection<ImpostoFederalSimples> impostoFederalSimples { get; set; }
        public ICollection<ImpostoFederalVarejo> impostoFederalVarejo { get; set; }
    }

    /// <summary>
    /// Each row pairs cst strings with whole-number aliquota ints for entry and exit, in plain and
    /// Presumido variants; the Simples variant has cst strings only and no aliquota pair.
    /// </summary>
    public class ImpostoFederalGeral
    {
        public string id { get; set; }
        public string cstEntrada { get; set; }
        public string cstSaida { get; set; }        
        public int aliquotaEntrada { get; set; }
        public int aliquotaSaida { get; set; }
        public string cstEntradaPresumido { get; set; }
        public string cstSaidaPresumido { get; set; }
        public int aliquotaEntradaPresumido { get; set; }
        public int aliquotaSaidaPresumido { get; set; }
        public string cstEntradaSimples { get; set; }
        public string cstSaidaSimples { get; set; }
    }

    /// <summary>
    /// Same members as ImpostoFederalGeral; a change to one row shape must be repeated in the other
    /// three to keep them alike.
    /// </summary>
    public class ImpostoFederalAtacado
    {
        public string id { get; set; }
        public string cstEntrada { get; set; }
        public string cstSaida { get; set; }
        public int aliquotaEntrada { get; set; }
        public int aliquotaSaida { get; set; }
        public string cstEntradaPresumido { get; set; }
        public string cstSaidaPresumido { get; set; }
        public int aliquotaEntradaPresumido { get; set; }
        public int aliquotaSaidaPresumido { get; set; }
        public string cstEntradaSimples { get; set; }
        public string cstSaidaSimples { get; set; }
    }

    public class ImpostoFederalVarejo
    {
        public string id { get; set; }
        public string cstEntrada { get; set; }
        public string cstSaida { get; set; }
        public int aliquotaEntrada { get; set; }
        public int aliquotaSaida { get; set; }
        public string cstEntradaPresumido { get; set; }
        public string cstSaidaPresumido { get; set; }
        public int aliquotaEntradaPresumido { get; set; }
        public int aliquotaSaidaPresumido { get; set; }
        public string cstEntradaSimples { get; set; }
        public string cstSaidaSimples { get; set; }
    }

    public class ImpostoFederalSimples
    {
        public string id { get; set; }
        public string cstEntrada { get; set; }
        public string cstSaida { get; set; }
        public int aliquotaEntrada { get; set; }
        public int aliquotaSaida { get; set; }
        public string cstEntradaPresumido { get; set; }
        public string cstSaidaPresumido { get; set; }
        public int aliquotaEntradaPresumido { get; set; }
        public int aliquotaSaidaPresumido { get; set; }
        public string cstEntradaSimples { get; set; }
        public string cstSaidaSimples { get; set; }
    }
}
