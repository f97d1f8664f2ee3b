/*
 * Holds two lists of int pairs, Previsto and Realizado, both null until assigned.
 */
using System.Collections.Generic;

namespace PrineFen.DTO
{
    public class PrevistoRealizadoDTO
    {
        public List<KeyValuePair<int, int>> Previsto { get; set; }

        public List<KeyValuePair<int, int>> Realizado { get; set; }
    }
}
