using System;
using System.Collections.Generic;

namespace PrineFen.DTO
{
    /// <summary>
    /// Serializable so it can be stored or copied by the runtime formatter; the base class carries
    /// the same attribute, which binary serialization of a derived type needs.
    /// </summary>
    [Serializable]
    public class AcessoDTO : BaseDTO
    {
        ///Salvar no gerenciamento de usuários
        public string LoginUsuario { get; set; }
        public string SenhaUsuario { get; set; }
        public string TokenAcesso { get; set; }
        public string CodUsuario { get; set; }
        /// <summary>
        /// Id conexão tabela: Base.ConexaoConfigPrineFen (ID do DropDown Rede/Empresa)
        /// </summary>
        public Nullable<int> CodRede { get; set; }
        /// <summary>
        /// A list, so one access can carry several resource codes.
        /// </summary>
        public List<string> CodRecurso { get; set; }
        public DateTime DataProcAcesso { get; set; }
        public string CodigoPedido { get; set; }
        public string TelefoneEmergencia { get; set; }

    }
}
