using Sharp.Domain.Models;
using System;
using System.Collections.Generic;

namespace Sharp.Domain.ViewModels
{
    /// <summary>
    /// An entry of the activity log: "R3-... terminou" or "R3-... cancelada" for formula 3.
    /// </summary>
    public interface ILogDTO
    {
        DateTime Date { get; }
        string Description { get; }
    }

    public class LogDTO : ILogDTO
    {
        public DateTime Date { get; set; }
        public string Description { get; set; }
    }

    /// <summary>
    /// A formula's runs and costs in the consumption report.
    /// </summary>
    public class FormulaDTO
    {
        public string Key { get; set; }
        public string Formula { get; set; }
        public List<Passo> Passos { get; set; }
        public int Executados { get; set; }
        public int Cancelados { get; set; }
        public double CustoPorExecucao { get; set; }
        public double CustoTotal { get; set; }
    }

    /// <summary>
    /// A product's consumption in the report.
    /// </summary>
    public class ConsumoDTO
    {
        public string Description { get; set; }
        public string Volume { get; set; }
        public string Valor { get; set; }
    }

    /// <summary>
    /// The activity log and the lists the consumption report fills.
    /// </summary>
    public class RelatorioViewModel
    {
        public List<LogDTO> Logs { get; }
        public List<ConsumoDTO> Consumos { get; } = new List<ConsumoDTO>();
        public List<FormulaDTO> Formulas { get; } = new List<FormulaDTO>();
        public List<KeyValuePair<string, string>> Capacidade { get; } = new List<KeyValuePair<string, string>>();

        public RelatorioViewModel(List<LogDTO> logs)
        {
            Logs = logs;
        }
    }

    public enum UsbCpuState { Disconnected, Connecting, Connected }
}
