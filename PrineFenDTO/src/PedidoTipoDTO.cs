/*
 * Carries a list of type codes together with nullable short Prazo_Vermelho and Prazo_Amarelo
 * values; the list starts null.
 */
using System;
using System.Collections.Generic;

namespace PrineFen.DTO
{
    public class PedidoTipoDTO
    {
        public string ArquivoPmConfig { get; set; }
        public List<int> ListaCodigoTipoPedido { get; set; }
        public Nullable<short> Prazo_Vermelho { get; set; }
        public Nullable<short> Prazo_Amarelo { get; set; }
    }
}
