/*
 * Turns the model's parameters into a list of text entries. Each ParametroViewModel holds a getter
 * and a setter that close over the same Params object. Reading Value therefore shows the model's
 * current value, and setting it writes through.
 */
using Sharp.Infra.ViewModelHelpers;
using System;
using System.Collections.Generic;

namespace Sharp.Domain.ViewModels
{
    /// <summary>
    /// The machine parameters, each edited as text and stored in the model when valid.
    /// </summary>
    public class ParamsViewModel
    {
        public List<ParametroViewModel> Parametros { get; }

        public ParamsViewModel(Models.Params model)
        {
            Parametros = new List<ParametroViewModel>
            {
                new ParametroViewModel("Capacidade (Kg)", () => model.Capacidade.ToString(), v =>
                {
                    int capacidade;
                    // Text that is not an integer leaves Capacidade unchanged, so Value still
                    // reads the old number.
                    if (int.TryParse(v, out capacidade))
                        model.Capacidade = capacidade;
                }),
                new ParametroViewModel("Volume por Kg", () => model.VolumePorKg ? "Sim" : "Não", v => model.VolumePorKg = v == "Sim")
            };
        }
    }

    public class ParametroViewModel : ViewModelBase
    {
        private readonly Func<string> _get;
        private readonly Action<string> _set;

        public string DisplayMember { get; }

        public string Value
        {
            get => _get();
            // The change notice fires even when the setter rejected the text, so bound fields
            // reread and show the model's value again.
            set { _set(value); OnPropertyChanged(); }
        }

        public ParametroViewModel(string displayMember, Func<string> get, Action<string> set)
        {
            DisplayMember = displayMember;
            _get = get;
            _set = set;
        }
    }
}
