using Sharp.Domain.ViewModels;
using System.Collections.Generic;

namespace Sharp.Domain.Models
{
    /// <summary>
    /// The whole configuration of a CPU, as stored in a .cpp file, a backup or the CPU itself.
    /// </summary>
    public class Cpu
    {
        public CpuInfo Info { get; set; } = new CpuInfo();
        public List<Formula> Formulas { get; set; } = new List<Formula>();
        public Params Params { get; set; } = new Params();
        public List<string> Produtos { get; set; } = new List<string>();
        public List<string> Etapas { get; set; } = new List<string>();
        public List<Total> Totais { get; set; } = new List<Total>();
        public List<LogDTO> Logs { get; set; } = new List<LogDTO>();
    }

    public class CpuInfo
    {
        public enum Type { Mock, File, UsbCpu }

        public Type SourceType { get; set; }
        public string Name { get; set; }
    }

    public class Params
    {
        /// <summary>
        /// Machine capacity in kg.
        /// </summary>
        public int Capacidade { get; set; }

        /// <summary>
        /// When set, the volumes of the steps are per kg and scale with the capacity.
        /// </summary>
        public bool VolumePorKg { get; set; }
    }

    public class Total
    {
        public string Category { get; set; }
        public string Description { get; set; }
        public int Value { get; set; }
    }
}
