/*
 * Start screen for creating a CPU, opening one from a file, or editing the USB-connected CPU. The
 * USB edit button is enabled from CanExecute at construction and then follows the view model's
 * connect and disconnect events. Those changes go through Dispatcher.BeginInvoke, so the button is
 * updated on the UI thread whatever thread raises the event. The event subscriptions added in the
 * constructor are removed on Unloaded.
 */
using Sharp.Domain.ViewModels;
using Sharp.Infra.View;
using static Sharp.Ui.Common.Helper;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Sharp.Ui.View
{
    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView : UserControl
    {
        private AppViewModel _appVm;
        public MainView()
        {
            InitializeComponent();
            this.Loaded += OnLoaded;
            this.Unloaded += OnUnload;
            App.Vm.OnCpuConnected += OnCpuConnected;
            App.Vm.OnCpuDisconnected += OnCpuDisconnected;
            // Sets the starting state here, because the events only report later changes.
            buttonEditUsbCpu.IsEnabled = App.Vm.EditConnectedCpu.CanExecute(0);
        }

        private void OnCpuDisconnected()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                buttonEditUsbCpu.IsEnabled = false;

            }));
        }

        private void OnCpuConnected()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                buttonEditUsbCpu.IsEnabled = true;
            }));
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // The button handlers use this field, so they depend on Loaded having run.
            _appVm = DataContext as AppViewModel;
        }

        private void ButtonNew_Click(object sender, RoutedEventArgs e)
        {
            _appVm.NewCpuViewModel.Execute(null);
            App.SetNextView(App.View.Cpu);
            // Records the new CPU's file name as the last path used by later save dialogs.
            S.SaveLastFullPath(App.Vm.FileName);
        }

        private void ButtonEditUsbCpu_Click(object sender, RoutedEventArgs e)
        {
            _appVm.EditConnectedCpu.Execute(null);
            // Navigates only when EditConnectedCpu produced a selected CPU.
            if (_appVm.SelectedCpuVm != null)
            {
                App.SetNextView(App.View.Cpu);
                S.SaveLastFullPath(App.Vm.FileName);
            }
        }

        private void ButtonOpen_Click(object sender, RoutedEventArgs e)
        {
            string selectedFileName = S.OpenFile();
            if (selectedFileName != null)
            {
                try
                {
                    // A file that fails to load leaves the user on this view with the error shown.
                    _appVm.OpenCpuViewModel.Execute(selectedFileName);
                    App.SetNextView(App.View.Cpu);
                }
                catch (Exception ex)
                {
                    new CustomMessageBox(ex.GetBaseException().Message, "Erro", MessageBoxImage.Error).Show();
                }
            }
        }

        /// <summary>
        /// Detaches the handlers so the application-wide view model no longer calls into this view
        /// after it unloads.
        /// </summary>
        private void OnUnload(object sender, EventArgs e)
        {
            App.Vm.OnCpuConnected -= OnCpuConnected;
            App.Vm.OnCpuDisconnected -= OnCpuDisconnected;
        }
    }
}
