/*
 * Wraps formulas and steps for display and editing. ItemFormulasViewModel and PassoViewModel read
 * and write their model objects directly and raise DisplayMember change notices so list text
 * follows edits. FormulasViewModel can refresh every item's text at once. PassoViewModel calls
 * RefreshItem after any edit and RefreshEditor after a type change; these are hooks its owner may
 * set.
 */
using Sharp.Domain.Models;
using Sharp.Infra.Common;
using Sharp.Infra.ViewModelHelpers;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Sharp.Domain.ViewModels
{
    /// <summary>
    /// A formula in the CPU's list, shown by its name.
    /// </summary>
    public class ItemFormulasViewModel : ViewModelBase, IDisplayableMember
    {
        public Formula Model { get; }

        /// <summary>
        /// Read from the model on each request, but a rename shows only after RefreshDisplay or
        /// Update raises the change.
        /// </summary>
        public string DisplayMember => Model.Nome;

        public ItemFormulasViewModel(Formula model)
        {
            Model = model;
        }

        public void RefreshDisplay()
        {
            OnPropertyChanged(nameof(DisplayMember));
        }
    }

    /// <summary>
    /// The formulas of a CPU, in the model's order.
    /// </summary>
    public class FormulasViewModel : ObservableCollection<ItemFormulasViewModel>
    {
        public void Update()
        {
            // Needed after names change through the model rather than through an item, since items
            // raise no notice on their own.
            foreach (var item in this)
            {
                item.RefreshDisplay();
            }
        }
    }

    /// <summary>
    /// The formula chosen in the list; SelectedPasso is never null.
    /// </summary>
    public class SelectedFormulaViewModel
    {
        public ItemFormulasViewModel Model { get; set; }
        /// <summary>
        /// Created once with an empty step and never replaced.
        /// </summary>
        public PassoViewModel SelectedPasso { get; } = new PassoViewModel(new Passo());
    }

    /// <summary>
    /// A step of a formula, edited through its Type, Arg1 and Arg2w.
    /// </summary>
    public class PassoViewModel : ViewModelBase, IDisplayableMember
    {
        public Passo Model { get; }

        public Action RefreshEditor { get; set; }
        public Action RefreshItem { get; set; }

        public PassoViewModel(Passo model)
        {
            Model = model;
        }

        public PassoId Type
        {
            get => Model.Id;
            // A new type changes what Arg1 and Arg2w mean, so RefreshEditor lets the editor
            // rebuild its fields.
            set { Model.Id = value; Changed(); RefreshEditor?.Invoke(); }
        }

        [DisplayName("Etapa / Produto")]
        public int Arg1
        {
            get => Model.Arg1;
            set { Model.Arg1 = value; Changed(); }
        }

        [DisplayName("Volume (ml) / Tempo (s)")]
        public int Arg2w
        {
            get => Model.Arg2w;
            set { Model.Arg2w = value; Changed(); }
        }

        public string DisplayMember
        {
            get
            {
                // For example, Quimicos with Arg1 3 and Arg2w 250 shows "Químico 3: 250 ml".
                // Etapa, and any value not listed, shows "Etapa" with Arg1.
                switch (Type)
                {
                    case PassoId.Quimicos: return $"Químico {Arg1}: {Arg2w} ml";
                    case PassoId.Espera: return $"Espera: {Arg2w} s";
                    default: return $"Etapa {Arg1}";
                }
            }
        }

        public void RefreshDisplay()
        {
            OnPropertyChanged(nameof(DisplayMember));
        }

        /// <summary>
        /// Runs after every edit: first this step's own text, then the owner's refresh.
        /// </summary>
        private void Changed()
        {
            RefreshDisplay();
            RefreshItem?.Invoke();
        }
    }
}
