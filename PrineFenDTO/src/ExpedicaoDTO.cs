/*
 * Gathers everything ExpedicaoDTO carries into one standalone class that does not derive from
 * BaseDTO, so it repeats fields such as CodOrganizacao, CodEmpresa and ArquivoPmConfig itself. It
 * mixes identifying keys, a series of nullable timestamps, address and coordinate text, grid
 * filter flags and integration settings. Value-type fields like CodigoPedido, CodigoFuncionario
 * and TempoExpedicao default to zero. The Nullable members, strings and lists default to null. So
 * zero and missing can be told apart only on the nullable members.
 */
using System;
using System.Collections.Generic;

namespace PrineFen.DTO
{
    public class ExpedicaoDTO
    {
        public string CodOrganizacao { get; set; }
        public string CodEmpresa { get; set; }
        public string ArquivoPmConfig { get; set; }
        /// <summary>
        /// IdCaixa is nullable here, unlike the int IdCaixa on BaseDTO, so copying between them
        /// must handle null.
        /// </summary>
        public Nullable<int> IdCaixa { get; set; }
        public Nullable<DateTime> DataCombinada { get; set; }
        public Nullable<DateTime> DataPrazoAmarelo { get; set; }
        public Nullable<DateTime> DataPrazoVermelho { get; set; }
        public Nullable<DateTime> DataAbertura { get; set; }
        public Nullable<DateTime> DataFechamento { get; set; }
        public Nullable<DateTime> DataSaida { get; set; }
        public Nullable<DateTime> DataAtualizada { get; set; }
        /// <summary>
        /// CodigoPedido is an int, while CodPedido below is a string; the two coexist with no
        /// conversion between them.
        /// </summary>
        public int CodigoPedido { get; set; }
        public Nullable<short> CodigoPedidoDia { get; set; }
        public Nullable<short> TipoPedido { get; set; }
        public string Cep { get; set; }
        public string Endereco { get; set; }
        public string Numero { get; set; }
        public string Complemento { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string NomeFuncionario { get; set; }
        public string NomeCliente { get; set; }
        public int CodigoFuncionario { get; set; }
        /// <summary>
        /// ListaCodigoPedido and ListaCodigoTipoPedido start null, so code that adds to them must
        /// create the list first.
        /// </summary>
        public List<int> ListaCodigoPedido { get; set; }
        public List<int> ListaCodigoTipoPedido { get; set; }
        public bool VerPedidosNaoExpedidos { get; set; }
        public bool FiltrarGrid { get; set; }
        public string CodigoLoja { get; set; }
        public int TempoExpedicao { get; set; }
        public string StatusLinhaGrid { get; set; }
        public bool Ocorrencia { get; set; }


        public string ConnLocalizador { get; set; }
        public bool UsaAppEntrega { get; set; }
        public string Schema { get; set; }

        //PrineFen
        public string CelularFuncionario { get; set; }
        public string CodCliente { get; set; }
        public string CodPedido { get; set; }
        public string PIN { get; set; }
        public string EnderecoCliente { get; set; }
        public string EnderecoMapa { get; set; }
        public string Observacao { get; set; }
        public string TelefoneCliente { get; set; }
        public string DescricaoPedido { get; set; }
        /// <summary>
        /// ValorPedido, Receber and Troco are stored as strings, so any arithmetic on them needs
        /// parsing first.
        /// </summary>
        public string ValorPedido { get; set; }
        public string Receber { get; set; }
        public string Troco { get; set; }
        public Nullable<DateTime> DataPedido { get; set; }
        public string TelefoneColaborador { get; set; }
        public string CodColaborador { get; set; }
        public string NomeColaborador { get; set; }
        public bool StatusEntrega { get; set; }
        public Nullable<DateTime> DataAguardandoCliente { get; set; }
        public Nullable<DateTime> DataConclusaoPedido { get; set; }
        public string FormaPagamento { get; set; }
        public string HoraCombinada { get; set; }
        public string ControlePedido { get; set; }

        public string CodigoPedidoWeb { get; set; }


        // - Configurações de integração
        public string TipoIntegracao { get; set; }
        public string NomeIntegracao { get; set; }



        public string EnderecoCompleto { get; set; }

        public bool UsaEtiqueta { get; set; }
    }
}
