/*
 * Code-behind of the parameters user control; after loading its XAML, the back button only asks
 * App to show the Cpu view.
 */
using System.Windows;
using System.Windows.Controls;

namespace Sharp.Ui.View
{
    /// <summary>
    /// Interaction logic for ParamsView.xaml
    /// </summary>
    public partial class ParamsView : UserControl
    {
        public ParamsView()
        {
            InitializeComponent();
        }

        private void ButtonVoltar_Click(object sender, RoutedEventArgs e)
        {
            App.SetNextView(App.View.Cpu);
        }
    }
}
