/*
 * Code-behind of a user control whose layout is loaded from XAML; its back button asks App to
 * switch to the Cpu view.
 */
using System.Windows;
using System.Windows.Controls;

namespace Sharp.Ui.View
{
    /// <summary>
    /// Interaction logic for AtividadeView.xaml
    /// </summary>
    public partial class AtividadeView : UserControl
    {
        public AtividadeView()
        {
            InitializeComponent();
        }

        private void ButtonVoltar_Click(object sender, RoutedEventArgs e)
        {
            App.SetNextView(App.View.Cpu);
        }
    }
}
