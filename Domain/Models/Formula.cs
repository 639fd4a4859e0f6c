/*
 * A formula is a name and an ordered list of steps. Each step is a PassoId with two integer
 * arguments whose meaning depends on that id.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Sharp.Domain.Models
{
    public class Formula
    {
        public string Nome { get; set; }
        public List<Passo> Passos { get; set; } = new List<Passo>();
    }

    public class Passo
    {
        public PassoId Id { get; set; }
        public int Arg1 { get; set; }
        public int Arg2w { get; set; }

        public Passo Copy()
        {
            // Every field is a value type, so the memberwise copy shares nothing with the original
            // step and can be edited on its own.
            return (Passo)MemberwiseClone();
        }
    }

    public enum PassoId
    {
        /// <summary>Arg1 = stage number.</summary>
        [Description("Etapa")] Etapa,
        /// <summary>Arg1 = product 1..8, Arg2w = volume in ml.</summary>
        [Description("Químicos")] Quimicos,
        /// <summary>Arg2w = seconds.</summary>
        [Description("Espera")] Espera
    }
}
