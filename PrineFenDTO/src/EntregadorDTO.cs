/*
 * Holds one EntregadorDTO record with no base class. DataEntrada and DataSaida are non-nullable
 * and default to DateTime.MinValue when unset, while DataProc is nullable.
 */
using System;

namespace PrineFen.DTO
{
    public class EntregadorDTO
    {
        public int Id { get; set; }
        public string CodOrganizacao { get; set; }

        public string CodEmpresa { get; set; }
        public string TelefoneColaborador { get; set; }
        public bool Ativo { get; set; }
        public string CodColaborador { get; set; }
        public string NomeColaborador { get; set; }
        /// <summary>
        /// UserID is numeric while CodColaborador is text; nothing here keeps the two consistent.
        /// </summary>
        public int UserID { get; set; }
        public DateTime DataEntrada { get; set; }
        public DateTime DataSaida { get; set; }
        public bool Disponivel { get; set; }
        public int Caixa { get; set; }
        public string IdMaquinaPOS { get; set; }
        public DateTime? DataProc { get; set; }

    }
}
