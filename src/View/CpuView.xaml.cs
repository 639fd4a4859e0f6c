/*
 * Code-behind for the CPU screen. It lists the formulas, sends its navigation buttons to other
 * views through App.SetNextView, and puts confirmation dialogs in front of view-model commands.
 * The edit, duplicate and double-click paths first call SyncSelectedFormula, so the selected CPU
 * view model holds a formula model before they act. Finishing an edit asks whether to save to a
 * file, then possibly whether to send to a USB-connected CPU, and then returns home. Drag and drop
 * reorders formulas: a press records startPoint, a move past the system drag distance records
 * startIndex and starts the drag, and a drop asks MoveFormula to move from startIndex to the
 * target row.
 */
using Sharp.Domain.Models;
using Sharp.Domain.ViewModels;
using Sharp.Infra.Common;
using Sharp.Infra.Services.Services;
using Sharp.Infra.View;
using static Sharp.Ui.Common.Helper;
using Sharp.Ui.Properties;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Sharp.Ui.View
{
    /// <summary>
    /// Interaction logic for CpuView.xaml
    /// </summary>
    public partial class CpuView : UserControl
    {
        /// <summary>
        /// Captured once in the constructor and never reassigned here, while most other handlers
        /// read App.Vm.SelectedCpuVm directly.
        /// </summary>
        private CpuViewModel _cpuVm;
        /// <summary>
        /// Position of the last left-button press, relative to the root, compared in
        /// lstView_MouseMove to decide when a drag starts.
        /// </summary>
        private Point startPoint;
        /// <summary>
        /// Source index of the drag in progress; -1 means none. It is set when a drag starts and
        /// reset after a matching drop.
        /// </summary>
        private int startIndex = -1;

        /// <summary>
        /// Command that asks for confirmation before delegating to the view model's RemoveFormula;
        /// its can-execute defers to that same command.
        /// </summary>
        public RelayCommandAsync<object> RemoveFormula { get; }

        public CpuView()
        {
            InitializeComponent();
            // The DataContext must already be an AppViewModel at construction time for this cast
            // and member access to work.
            _cpuVm = (DataContext as AppViewModel).SelectedCpuVm;
            App.Vm.OnCpuDisconnected += OnCpuDisconnect;
            RemoveFormula = new RelayCommandAsync<object>(ExecuteExcluirFormula, CanExecuteExcluirFormula);
        }

        private void OnCpuDisconnect()
        {
        }

        private bool CanExecuteExcluirFormula(object item)
        {
            return _cpuVm.RemoveFormula.CanExecute(item);
        }

        private void ExecuteExcluirFormula(object item)
        {

            ItemFormulasViewModel selectedFormula = item as ItemFormulasViewModel;

            // The prompt asks the user to confirm deleting the formula shown by its DisplayMember.
            var text = "Deseja realmente excluir a fórmula " + selectedFormula.DisplayMember + "?";
            var caption = "Confirmação de exclusão de fórmula";
            var button = MessageBoxButton.YesNoCancel;
            var icon = MessageBoxImage.Warning;

            var msg = new CustomMessageBox(text, caption, button, icon);
            msg.ShowDialog();
            // Only Yes removes the formula; No, Cancel or closing the dialog leave the list as it
            // was.
            if (msg.Result == MessageBoxResult.Yes)
            {
                _cpuVm.RemoveFormula.Execute(selectedFormula);
                // Refreshes the default view over lvFormulas' source so the list redraws after the
                // removal.
                CollectionViewSource.GetDefaultView(lvFormulas.ItemsSource).Refresh();
            }

        }

        /// <summary>
        /// Each of these navigation handlers only asks App to switch to the named view.
        /// </summary>
        private void ButtonText_Click(object sender, RoutedEventArgs e)
        {
            App.SetNextView(App.View.Textos);
        }

        private void ButtonParam_Click(object sender, RoutedEventArgs e)
        {
            App.SetNextView(App.View.Params);
        }

        private void ButtonTotal_Click(object sender, RoutedEventArgs e)
        {
            App.SetNextView(App.View.Total);
        }

        private void ButtonRelatorio_Click(object sender, RoutedEventArgs e)
        {
            App.SetNextView(App.View.Relatorio);
        }

        private void ButtonAtividade_Click(object sender, RoutedEventArgs e)
        {
            App.SetNextView(App.View.Atividade);
        }

        /// <summary>
        /// When the selected CPU has no formula model yet and the list has rows, the ListView's
        /// selected item is copied into SelectedFormula.Model. The method returns whether a model
        /// is set afterwards. Example: with three rows and the second highlighted, Model becomes
        /// that row and the result is true. With no row selected, SelectedItem is null, Model stays
        /// null, and callers do nothing.
        /// </summary>
        private bool SyncSelectedFormula()
        {
            if (App.Vm.SelectedCpuVm.SelectedFormula.Model == null && lvFormulas.Items.Count > 0)
            {
                ItemFormulasViewModel vm = lvFormulas.SelectedItem as ItemFormulasViewModel;
                App.Vm.SelectedCpuVm.SelectedFormula.Model = vm;
            }
            if (App.Vm.SelectedCpuVm.SelectedFormula?.Model == null)
            {
                return false;
            }
            return true;
        }

        private void ButtonFormEdit_Click(object sender, RoutedEventArgs e)
        {
            if (SyncSelectedFormula())
            {
                App.SetNextView(App.View.Formula);
            }
        }
        private void ButtonFormDuplicate_Click(object sender, RoutedEventArgs e)
        {
            if (SyncSelectedFormula())
            {
                // Runs with a null parameter; the sync just before is what puts a formula into
                // SelectedFormula.
                App.Vm.SelectedCpuVm.DuplicateFormulaCommand.Execute(null);
            }
        }

        private void LvFormulaItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if(SyncSelectedFormula())
            {
                App.SetNextView(App.View.Formula);
            }
        }

        /// <summary>
        /// Seeds a save dialog from App.Vm.FileName, falls back to the last saved path kept by S,
        /// and on confirmation stores the path and runs SaveCpuViewModel with it.
        /// </summary>
        protected void Save()
        {
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();

            if (App.Vm.FileName != null && App.Vm.FileName.Length > 0)
            {
                dlg.InitialDirectory = Path.GetDirectoryName(App.Vm.FileName);
                dlg.FileName = Path.GetFileName(App.Vm.FileName);
                // A name that starts with a dot, such as ".x", has no base name. It is cleared so
                // the fallback below can supply one.
                if (dlg.FileName.IndexOf(".") == 0)
                {
                    dlg.FileName = "";
                }
            }

            // Empty when no file name is set or the file had no directory; the folder of the last
            // saved path is used instead, when there is one.
            if (dlg.InitialDirectory.Length == 0 && S.LoadLastFullPath().Length > 0)
            {
                dlg.InitialDirectory = Path.GetDirectoryName(S.LoadLastFullPath());
            }

            if (dlg.FileName.Length == 0)
            {
                // Still empty after the steps above, so the file name part of the last saved path
                // is used; it stays empty if that path is empty too.
                dlg.FileName = Path.GetFileName(S.LoadLastFullPath());
            }

            dlg.Filter = Sharp.Ui.Properties.Resources.fileExtensionFilter;

            Nullable<bool> result = dlg.ShowDialog();

            // ShowDialog returns a nullable bool; false or null means the user did not confirm,
            // and nothing is saved.
            if (result == true)
            {
                // Save document 
                string filename = dlg.FileName;
                // Storing the path makes it the fallback folder and name the next time this dialog
                // opens.
                S.SaveLastFullPath(filename);
                App.Vm.SaveCpuViewModel.Execute(filename);
            }
        }

        /// <summary>
        /// Cancel keeps the user here. Yes saves and then continues as No. The No path offers to
        /// send to the CPU only when it came from USB and the send command can execute; Cancel in
        /// that second dialog also stays, while Yes or No go home.
        /// </summary>
        private void ButtonFinishEdit_Click(object sender, RoutedEventArgs e)
        {
            var text = "Deseja salvar as alterações em um arquivo neste computador?";
            var caption = "Salvar";
            var buttonDialog = MessageBoxButton.YesNoCancel;

            var msgBoxSalvar = new CustomMessageBox(text, caption, buttonDialog);
            msgBoxSalvar.Show();
            var result = msgBoxSalvar.Result;

            switch (result)
            {
                case MessageBoxResult.Cancel:
                    return;
                case MessageBoxResult.Yes:
                    Save();
                    // C# has no implicit fall-through between cases, so goto case is what shares
                    // the No path after saving.
                    goto case MessageBoxResult.No;
                case MessageBoxResult.No:
                    if (_cpuVm.Info.SourceType == CpuInfo.Type.UsbCpu && App.Vm.SendToConnectedCpu.CanExecute(null))
                    {
                        text = "Deseja salvar as alterações na cpu conectada na porta USB?";
                        caption = "Enviar";
                        buttonDialog = MessageBoxButton.YesNoCancel;

                        var msgBoxEnviar = new CustomMessageBox(text, caption, buttonDialog);
                        msgBoxEnviar.Show();
                        result = msgBoxEnviar.Result;
                        switch (result)
                        {
                            case MessageBoxResult.No:
                                break;
                            case MessageBoxResult.Cancel:
                                return;
                            case MessageBoxResult.Yes:
                                App.Vm.SendToConnectedCpu.Execute(null);
                                break;
                            default: throw new Exception("Opção inválida");
                        }
                    }
                    App.SetNextView(App.View.Home);
                    return;
                // Any result other than Yes, No or Cancel throws.
                default: throw new Exception("Opção inválida");
            }
        }

        private void CopyButton_Click(object sender, RoutedEventArgs e)
        {

            string selectedFileName = S.OpenFile();

            // Only a non-null name returned by S.OpenFile is passed to ImportDataCommand.
            if (selectedFileName != null)
            {
                App.Vm.SelectedCpuVm.ImportDataCommand.Execute(selectedFileName);
            }
        }

        #region Drag and Drop

        private void lstView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            startPoint = e.GetPosition(null);
        }

        /// <summary>
        /// Walks up the visual tree from the element under the mouse until it finds one of type T,
        /// returning null at the root. Example: a press on a TextBlock inside a row climbs through
        /// its parents and returns the enclosing ListViewItem.
        /// </summary>
        private static T FindAnchestor<T>(DependencyObject current)
            where T : DependencyObject
        {
            do
            {
                if (current is T)
                {
                    return (T)current;
                }
                current = VisualTreeHelper.GetParent(current);
            }
            while (current != null);
            return null;
        }

        private void lstView_MouseMove(object sender, MouseEventArgs e)
        {
            // Get the current mouse position
            Point mousePos = e.GetPosition(null);
            Vector diff = startPoint - mousePos;

            // A drag starts only while the left button is held and the pointer has moved beyond
            // the system minimum drag distance on either axis.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Get the dragged ListViewItem
                if (System.Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    System.Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    ListView listView = sender as ListView;
                    ListViewItem listViewItem = FindAnchestor<ListViewItem>((DependencyObject)e.OriginalSource);
                    if (listViewItem == null)
                    {
                        return;
                    }
                    ItemFormulasViewModel vm = (ItemFormulasViewModel)listView.ItemContainerGenerator.ItemFromContainer(listViewItem);
                    if (vm == null)
                    {
                        return;
                    }
                    // The source position is the list's SelectedIndex, not a lookup of vm.
                    startIndex = listView.SelectedIndex;

                    // The "WorkItem" format key must match the checks in lstView_DragEnter and
                    // lstView_Drop.
                    DataObject data = new DataObject("WorkItem", vm);

                    // Initialize the drag & drop operation
                    DragDrop.DoDragDrop(listViewItem, data, DragDropEffects.Move | DragDropEffects.Copy);
                }
            }
        }

        private void lstView_DragEnter(object sender, DragEventArgs e)
        {
            // Rejects drags without "WorkItem" data or whose Source is not the ListView handling
            // the event, which limits drops to reordering within this list.
            if (!e.Data.GetDataPresent("WorkItem") || sender != e.Source)
                e.Effects = DragDropEffects.None;
        }

        private void lstView_Drop(object sender, DragEventArgs e)
        {
            int index = -1;
            if (e.Data.GetDataPresent("WorkItem") && sender == e.Source)
            {
                ListView listView = sender as ListView;
                ListViewItem listViewItem = FindAnchestor<ListViewItem>((DependencyObject)e.OriginalSource);
                if (listViewItem == null)
                {
                    e.Effects = DragDropEffects.None;
                    return;
                }
                ItemFormulasViewModel vm = (ItemFormulasViewModel)listView.ItemContainerGenerator.ItemFromContainer(listViewItem);
                e.Effects = DragDropEffects.Move;
                // Position of the row under the drop in ItemsSource; the check below treats a
                // negative value as not found.
                index = listView.ItemsSource.Find(vm);
                // Example: dragging from row 0 onto row 3 calls MoveFormula(0, 3), and the view is
                // refreshed only if that call returns true.
                if(startIndex >= 0 && index >= 0 && App.Vm.SelectedCpuVm.MoveFormula(startIndex, index))
                {
                    CollectionViewSource.GetDefaultView(listView.ItemsSource).Refresh();
                }
                // Reset whether or not the move happened, so a later drop without a fresh drag
                // does nothing.
                startIndex = -1;
            }
        }
        #endregion
    }
}
