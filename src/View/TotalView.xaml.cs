/*
 * Shows the selected CPU view model's totals grouped by Category, with buttons to clear them and
 * to return to the CPU view. The view model is taken from the DataContext on Loaded, and the clear
 * button depends on that having happened.
 */
using Sharp.Domain.Models;
using Sharp.Domain.ViewModels;
using Sharp.Infra.View;
using Sharp.Infra.ViewModelHelpers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Sharp.Ui.View
{
    /// <summary>
    /// Interaction logic for TotalView.xaml
    /// </summary>
    public partial class TotalView : UserControl
    {
        private CpuViewModel _cpuVm;

        public TotalView()
        {
            InitializeComponent();

            CollectionView view = (CollectionView)CollectionViewSource.GetDefaultView(lvTotais.ItemsSource);
            // The default view is shared per collection, so the grouping is added only when none
            // exists yet.
            if (view.GroupDescriptions.Count == 0)
            {
                PropertyGroupDescription groupDescription = new PropertyGroupDescription("Category");
                view.GroupDescriptions.Add(groupDescription);
            }


            this.Loaded += OnLoaded;
        }

        void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            _cpuVm = (DataContext as AppViewModel).SelectedCpuVm;
        }

        private void ButtonApagarTudo_Click(object sender, RoutedEventArgs e)
        {
            _cpuVm.Totais.Clear();
            // Refresh makes the grouped view re-read its source, so the cleared rows and their
            // group headers disappear.
            CollectionViewSource.GetDefaultView(lvTotais.ItemsSource).Refresh();
        }

        private void ButtonVoltar_Click(object sender, RoutedEventArgs e)
        {
            App.SetNextView(App.View.Cpu);
        }
    }
}
