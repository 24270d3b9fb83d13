/*
 * A sale saved together with its items as one graph; it declares no key of its own, so the context
 * adds a shadow Chave column, and the assinante reference ties it to its stored subscriber.
 */
using System;
using System.Collections.Generic;

namespace APICalsarex.Dominio.Entidades.VarejoFacil
{
    public class Venda
    {
        public string idVarejoFacil { get; set; }
        public DateTime data { get; set; }
        public int lojaId { get; set; }
        public double valor { get; set; }
        public double acrescimo { get; set; }
        public double desconto { get; set; }
        public double qtdUnidadesCanceladas { get; set; }
        public double valorItensCancelados { get; set; }
        public DateTime dataVenda { get; set; }
        public string hora { get; set; }
        public string cancelada { get; set; }
        public long assinanteCNPJ { get; set; }
        public long lojaCNPJ { get; set; }
        public Assinante assinante { get; set; }
        /// <summary>
        /// Starts empty; each ItemVenda keeps its own id as its key.
        /// </summary>
        public ICollection<ItemVenda> itensVenda { get; set; } = new List<ItemVenda>();
    }
}
