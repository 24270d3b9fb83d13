/*
 * Extends SetupClassResponse with an aliquotaIPI, a list of per-uf Aliquota rows, excecoesDaNCM
 * entries that each carry their own aliquotaIPI and Aliquota list, and a list of Cests id and
 * descricao pairs.
 */
using System.Collections.Generic;

namespace APICalsarex.Contratos.V1.VarejoFacilResponses
{
    public class FiscalNcmsResponse: SetupClassResponse
    {
        /// <summary>
        /// This nested type is used both by the outer class and inside ExcecoesDaNCM, so changing
        /// it affects both lists.
        /// </summary>
        public class Aliquota
        {
            public int id { get; set; }
            public string uf { get; set; }
            public int importado { get; set; }
            public int nacional { get; set; }
            public int estadual { get; set; }
            public int municipal { get; set; }
        }

        public class ExcecoesDaNCM
        {
            public int id { get; set; }
            public string descricao { get; set; }
            public int aliquotaIPI { get; set; }
            public ICollection<Aliquota> aliquotas { get; set; }
        }

        public class Cests
        {
            public int id { get; set; }
            public string descricao { get; set; }
        }

        public int aliquotaIPI { get; set; }
        public ICollection<Aliquota> aliquotas { get; set; }
        public ICollection<ExcecoesDaNCM> excecoesDaNCM { get; set; }
        public ICollection<Cests> cests { get; set; }
    }
}
