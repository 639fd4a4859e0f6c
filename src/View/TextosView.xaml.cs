/*
 * Lists the selected CPU view model's Produtos or Etapas records, grouped by Category, and shows
 * an editor form for the selected record. On load it takes the CPU view model from the
 * DataContext, lets the selected item call LoadEditor through RefreshEditor, and fills the
 * category picker. It then selects the first category, which makes OnCatChanged swap lv's source
 * and select its first row. AutoForm rebuilds the editor from the selected item's edit settings
 * when LvCad_SelectionChanged fires or RefreshEditor is called.
 */
using Sharp.Domain.ViewModels;
using Sharp.Infra.View;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Sharp.Ui.View
{
    /// <summary>
    /// Interaction logic for TextosView.xaml
    /// </summary>
    public partial class TextosView : UserControl
    {
        private CpuViewModel _cpuVm;

        public TextosView()
        {
            InitializeComponent();
            // Groups the initial source by Category; OnCatChanged does the same for the list it
            // assigns.
            CollectionView view = (CollectionView)CollectionViewSource.GetDefaultView(lv.ItemsSource);
            // A collection's default view is shared, so the count check keeps a second Category
            // grouping from being added to a view that is already grouped.
            if (view.GroupDescriptions.Count == 0)
            {
                PropertyGroupDescription groupDescription = new PropertyGroupDescription("Category");
                view.GroupDescriptions.Add(groupDescription);
            }


            this.Loaded += OnLoaded;


        }


        void OnCatChanged()
        {
            // Any category other than Etapas shows Produtos.
            if (lvCat.SelectedItem.ToString() == "Etapas")
            {
                lv.ItemsSource = _cpuVm.Cadastro.Etapas;
            }
            else
            {
                lv.ItemsSource = _cpuVm.Cadastro.Produtos;
            }
            // Each new source has its own default view, so grouping is checked again after every
            // swap.
            CollectionView view = (CollectionView)CollectionViewSource.GetDefaultView(lv.ItemsSource);
            if (view.GroupDescriptions.Count == 0)
            {
                view.GroupDescriptions.Add(new PropertyGroupDescription("Category"));
            }


            // Selects the first row, when the chosen list has one.
            if (lv.Items.Count > 0)
            {
                lv.SelectedItem = lv.Items[0];
            }
        }

        private void ButtonCat_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            // The button's Content must equal one of the category strings; selecting it raises
            // LvCat_SelectionChanged and so OnCatChanged.
            lvCat.SelectedValue = btn.Content;
        }

        private void LvCat_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OnCatChanged();

        }

        void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            _cpuVm = (DataContext as AppViewModel).SelectedCpuVm;
            _cpuVm.Cadastro.SelectedItem.RefreshEditor = LoadEditor;


            lvCat.ItemsSource = new List<string> { "Produtos", "Etapas" };
            // The handler is attached before SelectedIndex is set, so selecting index 0 runs
            // OnCatChanged and fills lv on load.
            lvCat.SelectionChanged += LvCat_SelectionChanged;

            lvCat.SelectedIndex = 0;

            LoadEditor();


        }

        private void LvCad_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            LoadEditor();
        }

        private void LoadEditor()
        {
            if (docCad != null)
            {
                AutoForm.LoadControls(docCad, _cpuVm.Cadastro.SelectedItem.GetPropertiesEditSettings(), lv);
            }
        }

        private void ButtonVoltar_Click(object sender, RoutedEventArgs e)
        {
            App.SetNextView(App.View.Cpu);
        }



    }
}
