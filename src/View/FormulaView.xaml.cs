/*
 * Editor screen for one formula of the selected CPU. On Loaded it builds a FormulaEditUseCase from
 * the CPU model and the index of the selected formula, makes it the DataContext, and wires the
 * name textbox and step-type combo through EditorBuilder. The validator and options for those
 * controls are read from attributes on the use case's properties. Callbacks and a PropertyChanged
 * handler rebuild the step editor panel docPasso when the selected step changes. On Unloaded the
 * use case saves and Formulas is updated, so leaving the view is what commits the edits.
 */
using Sharp.Domain.UsesCases;
using Sharp.Domain.ViewModels;
using Sharp.Infra.Common;
using Sharp.Infra.View;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Sharp.Ui.View
{
    /// <summary>
    /// Interaction logic for FormulaView.xaml
    /// </summary>
    public partial class FormulaView : UserControl
    {
        private CpuViewModel _cpuVm;
        private FormulaEditUseCase _formulaUseCase;

        private ICollectionView _colView;

        public FormulaView()
        {
            this.InitializeComponent();
            this.Loaded += OnLoaded;
            this.Unloaded += FormulaView_Unloaded;
        }

        private void FormulaView_Unloaded(object sender, RoutedEventArgs e)
        {
            // Saving here means any departure that unloads the control commits the formula.
            _formulaUseCase.SaveCommand.Execute(null);
            App.Vm.SelectedCpuVm.Formulas.Update();
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            _cpuVm = App.Vm.SelectedCpuVm;
            // These callbacks let the step view model ask this view to rebuild the editor panel or
            // redraw the selected row's display text.
            _cpuVm.SelectedFormula.SelectedPasso.RefreshEditor = () => LoadPassoEditor();
            _cpuVm.SelectedFormula.SelectedPasso.RefreshItem = () =>
            {
                (lvPassos.SelectedItem as IDisplayableMember).RefreshDisplay();
            };

            var selectedFormulaIndex = _cpuVm.Formulas.IndexOf(_cpuVm.SelectedFormula.Model);
            // The use case receives the CPU model and a position instead of the formula object.
            _formulaUseCase = new FormulaEditUseCase(_cpuVm.Model, selectedFormulaIndex);
            DataContext = _formulaUseCase;

            //Formula nome
            var op = new ObjectPropertyPath(_formulaUseCase, nameof(FormulaEditUseCase.Nome));
            // Nome must carry a StringLcdAttribute; First throws if none is found.
            var nomeValidator = (op.Attributes.First(x => x is StringLcdAttribute) as StringLcdAttribute).Validator;
            EditorBuilder.ConfigTextbox(txbNomeFormula, op, nomeValidator);

            //Formula SelectedPassoId
            op = new ObjectPropertyPath(_formulaUseCase, nameof(FormulaEditUseCase.SelectedPassoId));
            // SelectedPassoId must likewise carry an EnumOptionsAttribute.
            var options = (op.Attributes.First(x => x is Infra.Common.EnumOptionsAttribute) as Infra.Common.EnumOptionsAttribute).Options;
            EditorBuilder.ConfigCombobox(cboSelPassoId, op, options);

            _formulaUseCase.PropertyChanged += _formulaUseCase_PropertyChanged;

            //Edição de passo
            docPasso.Margin = new Thickness(0, 20, 0, 0);
            // The editor is built only into an empty panel; later rebuilds go through
            // LoadPassoEditor from the callbacks and the property handler.
            if (docPasso.Children.Count == 0)
            {
                LoadPassoEditor();
            }

            // Kept for the insert and remove buttons, which refresh it.
            _colView = CollectionViewSource.GetDefaultView(lvPassos.ItemsSource);
            _colView.Refresh();

        }

        private void _formulaUseCase_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(FormulaEditUseCase.SelectedPasso))
            {
                if (_formulaUseCase.SelectedPasso != null)
                {
                    // Selects the combo entry whose OptionDTO.Value equals the step's Type.
                    // Example: with options A, B, C and type B, index 1 is selected; with no
                    // match, the selection stays as it was.
                    int i = 0;
                    foreach (var it in cboSelPassoId.ItemsSource)
                    {
                        if (((it as Infra.Common.OptionDTO).Value).Equals(_formulaUseCase.SelectedPasso.Type))
                        {
                            cboSelPassoId.SelectedIndex = i;
                            break;
                        }
                        i++;
                    }
                }
                // With a null SelectedPasso, LoadPassoEditor does nothing, so the previous editor
                // stays in the panel.
                LoadPassoEditor();
            }
        }

        private void LoadPassoEditor()
        {
            if (_formulaUseCase.SelectedPasso != null)
            {
                // The instance is not kept; its effect is whatever its constructor does with
                // docPasso.
                new EditorBuilder(_formulaUseCase.SelectedPasso, docPasso);
            }
        }

        private void LvPassos_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void ButtonRemoverPasso_Click(object sender, RoutedEventArgs e)
        {
            // Only refreshes the view over lvPassos' source so the list redraws.
            _colView.Refresh();
        }

        private void ButtonInsertPasso_Click(object sender, RoutedEventArgs e)
        {
            _colView.Refresh();
        }

        private void ButtonVoltar_Click(object sender, RoutedEventArgs e)
        {
            App.SetNextView(App.View.Cpu);
        }
    }
}
