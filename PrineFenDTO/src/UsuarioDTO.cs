/*
 * Extends AcessoDTO, and so BaseDTO, with profile, address, email, telephone, ValorDiaria and
 * ValorTaxaEntregaEmpresa groups in one serializable object. Several names hide inherited members:
 * NomeUsuario and Endereco redeclare BaseDTO strings, and Latitude and Longitude become float
 * where BaseDTO holds strings. Which member is read therefore depends on the reference type used.
 * Each group has its own Cod string and DataProc stamp, and the stamps are plain DateTime values
 * that default to DateTime.MinValue.
 */
using System;
using System.Collections.Generic;

namespace PrineFen.DTO
{
    [Serializable]
    public class UsuarioDTO : AcessoDTO
    {
        public int IdTipoCodigo { get; set; }//Usuario - Endereco - Email - Telefone
        public string NomeUsuario { get; set; }
        public string ApelidoUsuario { get; set; }
        public int CargoUsuario { get; set; }
        public string DescricaoCargoUsuario { get; set; }
        /// <summary>
        /// These decimal values default to zero, so an unset value and a real zero look the same.
        /// </summary>
        public decimal ValorDiariaUsuario { get; set; }
        public decimal PercentualDescontoUsuario { get; set; } //Adesivação no entregador
        public decimal ComissaoUsuario { get; set; }

        public Boolean AtivoUsuario { get; set; }
        public DateTime DataAtivacaoUsuario { get; set; }
        public DateTime DataDesativacaoUsuario { get; set; }
        public DateTime DataProcUsuario { get; set; }


        //EndCode_EP_UsuarioEndereco
        public string CodEndereco { get; set; }
        public string Logradouro { get; set; }
        public string Endereco { get; set; }
        public string Numero { get; set; }
        public string Complemento { get; set; }
        public string Bairro { get; set; }
        public string Cidade { get; set; }
        public string Uf { get; set; }
        public string Cep { get; set; }
        public bool EnderecoPrincipal { get; set; }
        /// <summary>
        /// These are float, unlike BaseDTO's string Latitude and Longitude, which they hide. A
        /// float keeps only about seven significant digits, so stored coordinates lose some
        /// precision.
        /// </summary>
        public float Latitude { get; set; }
        public float Longitude { get; set; }
        public DateTime DataProcEndereco { get; set; }

        //EndCode_EP_UsuarioEmail
        public string CodEmail { get; set; }
        public string Email { get; set; }
        public bool EmailPrincipal { get; set; }
        public DateTime DataProcEmail { get; set; }

        //EndCode_EP_UsuarioTelefone
        public string CodTelefone { get; set; }
        public string DDD { get; set; }
        public string DDDCelular { get; set; }
        /// <summary>
        /// NumeroTelefone is a list that starts null, while telefoneFixo and telefoneCelular each
        /// hold a single number as a string.
        /// </summary>
        public List<string>NumeroTelefone { get; set; }
        public string telefoneFixo { get; set; }
        public string telefoneCelular { get; set; }
        public bool fixoPrincipal { get; set; }
        public bool celularPrincipal { get; set; }
        public bool TelefonePrincipal { get; set; }
        public DateTime DataProcTelefone { get; set; }

        //EndCode_EP_UsuarioValorDiaria
        public string CodValorDiaria { get; set; }
        /// <summary>
        /// Seven separate decimals, Domingo through Sabado, rather than an array, so any per-day
        /// logic must handle each property by name.
        /// </summary>
        public decimal VlDiariaDomingo { get; set; }
        public decimal VlDiariaSegunda { get; set; }
        public decimal VlDiariaTerca { get; set; }
        public decimal VlDiariaQuarta { get; set; }
        public decimal VlDiariaQuinta { get; set; }
        public decimal VlDiariaSexta { get; set; }
        public decimal VlDiariaSabado { get; set; }
        public DateTime DataProcValorDiaria { get; set; }

        // EndCode_EP_ValorTaxaEntregaEmpresa
        public string CodValorTaxaEntregaEmpresa { get; set; }
        /// <summary>
        /// Same seven-day layout as the VlDiaria group, with its own Cod and DataProc stamp.
        /// </summary>
        public decimal VlTaxaDomingo { get; set; }
        public decimal VlTaxaSegunda { get; set; }
        public decimal VlTaxaTerca { get; set; }
        public decimal VlTaxaQuarta { get; set; }
        public decimal VlTaxaQuinta { get; set; }
        public decimal VlTaxaSexta { get; set; }
        public decimal VlTaxaSabado { get; set; }
        public DateTime DataProcValorTaxaEntregaEmpresa { get; set; }

    }
}
