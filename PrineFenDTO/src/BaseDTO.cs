/*
 * Defines BaseDTO, a serializable set of auto-properties, and the EntregadorLoja rows it can
 * carry. PedidoDTO inherits it directly and UsuarioDTO inherits it through AcessoDTO. Nothing is
 * validated or initialized: strings and the EntregadorLoja list start null, and Ano, Mes and Dia
 * stay null until set, so readers must check before use. A subclass that redeclares one of these
 * names hides the base property rather than overriding it.
 */
using System;
using System.Collections.Generic;

namespace PrineFen.DTO
{
    [Serializable]
    public class BaseDTO
    {
        public int IdCaixa { get; set; }
        public int IdCaixaSemanaPassada { get; set; }

        public string NomeUsuario { get; set; }
        public string CodigoUsuario { get; set; }

        public string LoginUsuario { get; set; }
        public string ConnectionString { get; set; }

        public string CodOrganizacao { get; set; }

        public string Empresas { get; set; }
        public string CodEmpresa { get; set; }

        public string NomeEmpresa { get; set; }

        //Preenchidos quando faz a chamada do painel
        public string CodLoja { get; set; }
        /// <summary>
        /// LatLng_Empresa and LatLng_Cliente each keep a coordinate pair in one string, unlike the
        /// separate Latitude and Longitude below.
        /// </summary>
        public string LatLng_Empresa { get; set; }
        public string LatLng_Cliente { get; set; }

        public string DataProc { get; set; }

        ///Filtro para DashExpProduc

        public Nullable<int> Ano { get; set; }
        public Nullable<int> Mes { get; set; }
        public Nullable<int> Dia { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string CodCliente { get; set; }
        public string CodPedido { get; set; }
        public string Cliente { get; set; }
        public string TelefoneCliente { get; set; }
        public string Endereco { get; set; }
        /// <summary>
        /// Null until a caller assigns a list; EntregadorLoja is also marked Serializable, so the
        /// whole object graph stays serializable.
        /// </summary>
        public List<EntregadorLoja> EntregadorLoja { get; set; }
        /// <summary>
        /// These counts are stored as strings, so callers must parse them before doing arithmetic.
        /// </summary>
        public string QtdEntregasAtivas { get; set; }
        public string QtdRetornoBase { get; set; }
        public string ArquivoPmConfig { get; set; }
        public string CodigoLoja { get; set; }

        public string CodColaborador { get; set; }
        public string CpfColaborador { get; set; }

    }


    [Serializable]
    public class EntregadorLoja
    {
        public string NomeColaborador { get; set; }

        public string Latitude { get; set; }
        public string Longitude { get; set; }
    }
}
