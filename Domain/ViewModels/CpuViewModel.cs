/*
 * Wraps a Cpu for editing. The constructor builds the formula list, parameters and texts from the
 * model through LoadData. Each command changes the model first and then the matching view
 * collection, keeping both in the same order. SelectedFormula is one fixed object whose Model is
 * cleared when its formula goes away. Importing replaces the model's formulas, texts and
 * parameters and rebuilds the view models, while Info, Totais and Logs stay as they were.
 */
using Sharp.Domain.Factories;
using Sharp.Domain.Models;
using Sharp.Infra.Common;
using Sharp.Infra.ViewModelHelpers;
using System.Collections.Generic;
using System.Linq;

namespace Sharp.Domain.ViewModels
{
    /// <summary>
    /// The CPU being edited: its formulas, texts, parameters, totals and report.
    /// </summary>
    public class CpuViewModel : ViewModelBase
    {
        private ParamsViewModel _params;
        private CadastroViewModel _cadastro;

        public Cpu Model { get; }
        public CpuInfo Info => Model.Info;
        /// <summary>
        /// Holds one item per formula at the same index as in Model.Formulas; MoveFormula and the
        /// remove and duplicate commands rely on this.
        /// </summary>
        public FormulasViewModel Formulas { get; } = new FormulasViewModel();
        public SelectedFormulaViewModel SelectedFormula { get; } = new SelectedFormulaViewModel();
        public RelatorioViewModel Relatorio { get; }
        public List<Total> Totais => Model.Totais;

        public ParamsViewModel Params { get => _params; private set { _params = value; OnPropertyChanged(); } }
        public CadastroViewModel Cadastro { get => _cadastro; private set { _cadastro = value; OnPropertyChanged(); } }

        /// <summary>
        /// Parameter: the ItemFormulasViewModel to remove.
        /// </summary>
        public RelayCommandAsync<object> RemoveFormula { get; }

        /// <summary>
        /// Copies the selected formula to the end of the list.
        /// </summary>
        public RelayCommandAsync<object> DuplicateFormulaCommand { get; }

        /// <summary>
        /// Parameter: the path of a file whose formulas, texts and parameters replace these.
        /// </summary>
        public RelayCommandAsync<string> ImportDataCommand { get; }

        public CpuViewModel(Cpu model)
        {
            Model = model;
            Relatorio = new RelatorioViewModel(model.Logs);
            LoadData();
            RemoveFormula = new RelayCommandAsync<object>(ExecuteRemoveFormula, item => item is ItemFormulasViewModel);
            DuplicateFormulaCommand = new RelayCommandAsync<object>(o => ExecuteDuplicateFormula());
            ImportDataCommand = new RelayCommandAsync<string>(ExecuteImportData);
        }

        /// <summary>
        /// Moves a formula from one position to another; false when nothing moves.
        /// </summary>
        public bool MoveFormula(int from, int to)
        {
            if (from == to)
                return false;
            // from and to are indices in both lists, and to is the position after removal. For
            // example, moving 0 to 2 in [A, B, C] gives [B, C, A]. ObservableCollection.Move does
            // the same to the view list, so positions stay matched.
            var formula = Model.Formulas[from];
            Model.Formulas.RemoveAt(from);
            Model.Formulas.Insert(to, formula);
            Formulas.Move(from, to);
            return true;
        }

        private void LoadData()
        {
            // Formulas is get-only, so it is emptied and refilled in place. Params and Cadastro
            // are replaced and raise change notices.
            Formulas.Clear();
            foreach (var formula in Model.Formulas)
            {
                Formulas.Add(new ItemFormulasViewModel(formula));
            }
            Params = new ParamsViewModel(Model.Params);
            Cadastro = new CadastroViewModel(Model);
        }

        private void ExecuteRemoveFormula(object item)
        {
            var formula = (ItemFormulasViewModel)item;
            // Removes by reference from the model list first, then removes the wrapper from the
            // view list.
            Model.Formulas.Remove(formula.Model);
            Formulas.Remove(formula);
            // Clears the selection only when the removed formula was the selected one.
            if (SelectedFormula.Model == formula)
            {
                SelectedFormula.Model = null;
            }
        }

        private void ExecuteDuplicateFormula()
        {
            // Needs a selected formula, since SelectedFormula.Model is dereferenced.
            var source = SelectedFormula.Model.Model;
            // Steps are copied, so the duplicate and its source can be edited apart. The copy
            // keeps the same name and goes to the end of both lists.
            var copy = new Formula { Nome = source.Nome, Passos = source.Passos.Select(p => p.Copy()).ToList() };
            Model.Formulas.Add(copy);
            Formulas.Add(new ItemFormulasViewModel(copy));
        }

        private void ExecuteImportData(string path)
        {
            var source = CpuFactory.Load(path);
            // Takes the loaded file's lists as they are. This CPU's Info, Totais and Logs are
            // kept, and Relatorio still holds the same Logs list.
            Model.Formulas = source.Formulas;
            Model.Produtos = source.Produtos;
            Model.Etapas = source.Etapas;
            Model.Params = source.Params;
            // The old selection would point at a formula no longer in the model.
            SelectedFormula.Model = null;
            LoadData();
        }
    }
}
