/*
 * Exposes the CPU's product and stage names as editable items. Each item holds the model's list
 * and its own index, so setting Nome writes straight into Cpu.Produtos or Cpu.Etapas with no
 * separate save. One selection is kept across both lists. Items stay bound to the list objects
 * present at construction. When the model's lists are replaced, a new CadastroViewModel must be
 * built, as CpuViewModel.LoadData does.
 */
using Sharp.Domain.Models;
using Sharp.Infra.Common;
using Sharp.Infra.ViewModelHelpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sharp.Domain.ViewModels
{
    /// <summary>
    /// The texts of the display: product and stage names.
    /// </summary>
    public class CadastroViewModel : ViewModelBase
    {
        private CadastroItemViewModel _selectedItem;

        public List<CadastroItemViewModel> Produtos { get; }
        public List<CadastroItemViewModel> Etapas { get; }

        /// <summary>
        /// Never null: when the list drops its selection, as on a change of category, the last
        /// item stays selected here.
        /// </summary>
        public CadastroItemViewModel SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (value == null)
                    return;
                _selectedItem = value;
                OnPropertyChanged();
            }
        }

        public CadastroViewModel(Cpu model)
        {
            Produtos = Items(model.Produtos, "Produtos");
            Etapas = Items(model.Etapas, "Etapas");
            SelectedItem = Produtos.FirstOrDefault();
        }

        private static List<CadastroItemViewModel> Items(List<string> names, string category)
        {
            // Each item gets the list and the index rather than the name, so it always reads and
            // writes the current entry.
            return names.Select((n, i) => new CadastroItemViewModel(names, i, category)).ToList();
        }
    }

    /// <summary>
    /// One name of the model's list, edited in place.
    /// </summary>
    public class CadastroItemViewModel : ViewModelBase, IDisplayableMember, IPropertiesEditables
    {
        private readonly List<string> _names;
        /// <summary>
        /// Fixed at construction; Nome throws if the list later has fewer than index + 1 entries.
        /// </summary>
        private readonly int _index;

        public string Category { get; }

        public Action RefreshEditor { get; set; }

        public CadastroItemViewModel(List<string> names, int index, string category)
        {
            _names = names;
            _index = index;
            Category = category;
        }

        [StringLcd(16)]
        public string Nome
        {
            get => _names[_index];
            // Writes into the shared model list, then raises change notices for both Nome and
            // DisplayMember so the list text follows.
            set { _names[_index] = value; OnPropertyChanged(); RefreshDisplay(); }
        }

        public string DisplayMember => Nome;

        public void RefreshDisplay()
        {
            OnPropertyChanged(nameof(DisplayMember));
        }

        public ItemUiEdit[] GetPropertiesEditSettings()
        {
            // One editable field, addressed by property name. ObjectPropertyPath reads Nome's
            // attributes, so the StringLcd(16) rule travels with it to the editor.
            return new[] { new ItemUiEdit("Nome", new ObjectPropertyPath(this, nameof(Nome))) };
        }
    }
}
