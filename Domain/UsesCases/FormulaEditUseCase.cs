/*
 * Edits one formula of a CPU through copies. The constructor copies the name and each step into
 * PassoViewModels, and the insert and remove commands change only that list. Save then puts the
 * edited name and steps into the model, so until Save runs the model's formula is untouched. The
 * formula is looked up again by index at Save. If the formula list is reordered in between, Save
 * writes to whichever formula then sits at that index.
 */
using Sharp.Domain.Models;
using Sharp.Domain.ViewModels;
using Sharp.Infra.Common;
using Sharp.Infra.ViewModelHelpers;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Sharp.Domain.UsesCases
{
    /// <summary>
    /// Edits a copy of a formula's name and steps; SaveCommand writes them back into the model.
    /// </summary>
    public class FormulaEditUseCase : ViewModelBase
    {
        private readonly Cpu _model;
        /// <summary>
        /// Position in model.Formulas, read by the constructor and again by Save.
        /// </summary>
        private readonly int _formulaIndex;
        private PassoViewModel _selectedPasso;

        [StringLcd(16)]
        public string Nome { get; set; }

        public ObservableCollection<PassoViewModel> Passos { get; }

        public PassoViewModel SelectedPasso
        {
            get => _selectedPasso;
            set { _selectedPasso = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// The type of the selected step.
        /// </summary>
        [EnumOptions(typeof(PassoId))]
        public PassoId SelectedPassoId
        {
            // With no step selected this reports Etapa, and the setter does nothing.
            get => SelectedPasso?.Type ?? PassoId.Etapa;
            set
            {
                if (SelectedPasso != null)
                    SelectedPasso.Type = value;
            }
        }

        /// <summary>
        /// Inserts a new step after the selected one and selects it.
        /// </summary>
        public RelayCommandAsync<object> InsertPassoCommand { get; }

        public RelayCommandAsync<object> RemovePassoCommand { get; }

        public RelayCommandAsync<object> SaveCommand { get; }

        public FormulaEditUseCase(Cpu model, int formulaIndex)
        {
            _model = model;
            _formulaIndex = formulaIndex;
            var formula = model.Formulas[formulaIndex];
            Nome = formula.Nome;
            // Each step is copied, so edits through these view models leave the model's steps
            // alone until Save.
            Passos = new ObservableCollection<PassoViewModel>(formula.Passos.Select(p => new PassoViewModel(p.Copy())));
            SelectedPasso = Passos.FirstOrDefault();
            InsertPassoCommand = new RelayCommandAsync<object>(o => InsertPasso());
            RemovePassoCommand = new RelayCommandAsync<object>(o => RemovePasso());
            SaveCommand = new RelayCommandAsync<object>(o => Save());
        }

        private void InsertPasso()
        {
            var passo = new PassoViewModel(new Passo());
            // Inserts right after the selected step, or at the end when none is selected. For
            // example, with step 2 of 0..4 selected, the new step goes to index 3 and becomes the
            // selection.
            Passos.Insert(SelectedPasso == null ? Passos.Count : Passos.IndexOf(SelectedPasso) + 1, passo);
            SelectedPasso = passo;
        }

        private void RemovePasso()
        {
            int index = Passos.IndexOf(SelectedPasso);
            // A null or unknown selection removes nothing.
            if (index < 0)
                return;
            Passos.RemoveAt(index);
            // Selects the step that moved into the removed one's place, or the new last step. For
            // example, removing index 4 of five leaves four steps and selects index 3; removing
            // the only step leaves no selection.
            SelectedPasso = Passos.Count == 0 ? null : Passos[Math.Min(index, Passos.Count - 1)];
        }

        private void Save()
        {
            var formula = _model.Formulas[_formulaIndex];
            formula.Nome = Nome;
            // The model receives the edited Passo objects themselves, not copies. Later edits
            // through these PassoViewModels therefore change the model directly.
            formula.Passos = Passos.Select(p => p.Model).ToList();
        }
    }
}
