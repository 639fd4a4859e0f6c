/*
 * Main shell window that shows one view at a time in contentControl and puts the app version in
 * its title. When loaded, it registers ShowView as App.SetNextView and opens the Home view. It
 * also subscribes to view-model events for connection progress and dialog messages, shows a splash
 * image, and starts refreshing the CPU USB status label on every rendered frame. An unhandled
 * UI-thread exception outside Home saves a backup. When LastCrashed is set at load, the user
 * chooses between LoadBackup and IgnoreBackup.
 */
using MaterialDesignThemes.Wpf;
using Sharp.Domain.ViewModels;
using Sharp.Infra.Common;
using Sharp.Infra.ViewModelHelpers;
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Sharp.Ui
{
  /// <summary>
  /// Interaction logic for MainWindow.xaml
  /// </summary>
  public partial class MainWindow : Window
  {
    /// <summary>
    /// Holds the last percentage reported through OnCpuConnecting; the per-frame status refresh
    /// reads it.
    /// </summary>
    private int _progress;
    protected App.View _currentView;
    public App.View CurrentView => _currentView;

    public MainWindow()
    {
      InitializeComponent();
      string title = "CyveNex";
      title = $"{title} - V.{App.Vm.GetAppVersionString()} - {App.Vm.GetAppVersionDateString()}";
      this.Title = title;

      this.Loaded += MainWindow_Loaded;
    }

    private void MainWindow_Loaded(object sender, RoutedEventArgs e)
    {
      

      // SetNextView is assigned before its first call because it is null until here. Home is shown
      // first, and the restore branch below can then switch to the Cpu view.
      App.SetNextView = ShowView;
      App.SetNextView(App.View.Home);
      App.Vm.OnCpuConnecting += OnCpuConnecting;     
      App.Vm.Message += OnAvailableNotice;

      // The handler does not mark the exception as handled, so WPF's default handling still
      // follows; the handler only saves state first.
      App.CurrApp.DispatcherUnhandledException += CurrApp_DispatcherUnhandledException;

      // The splash blocks this thread for about 1.5 seconds, so the crash prompt below appears
      // only after it.
      ShowSplashScreen();

      CompositionTarget.Rendering += UsbStatusRendering;
      this.KeyDown += MainWindow_KeyDown;

      if (Sharp.Ui.Common.Helper.S.LastCrashed)
      {
        var msg = new CustomMessageBox("O programa não foi encerrado corretamente da última vez.\nDeseja restaurar o arquivo que estava sendo editado?", "Restauração", MessageBoxButton.YesNo);
        msg.Show();
        // Show is modal, so Result is read only after the user has answered.
        if (msg.Result == MessageBoxResult.Yes)
        {         
          App.Vm.LoadBackup();
          App.SetNextView(App.View.Cpu);
        }
        else
        {
          App.Vm.IgnoreBackup();
        }
        Sharp.Ui.Common.Helper.S.ClearCrash();
      }
    }

    /// <summary>
    /// Ctrl+E forces a crash, to try the backup and restore path, only under a debugger.
    /// </summary>
    private void MainWindow_KeyDown(object sender, KeyEventArgs e)
    {
      // Only the left Ctrl key counts; pressing E with right Ctrl does nothing.
      if(e.Key == Key.E && Keyboard.IsKeyDown(Key.LeftCtrl) && System.Diagnostics.Debugger.IsAttached)
      {
        throw new Exception();
      }
    }

    private void CurrApp_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
    {
      if (_currentView != App.View.Home) // Como num arquivo já aberto
      {        
        App.Vm.SaveBackup();
        Sharp.Ui.Common.Helper.S.SaveCrash();
      }
    }

    /// <summary>
    /// Show(false) keeps the splash from closing on its own. The Sleep holds it on screen while
    /// blocking the UI thread, and Close then fades it out over two seconds.
    /// </summary>
    private void ShowSplashScreen()
    {
      try
      {
        String file = "VallevanLogo.jpg";
        var splash = new SplashScreen("Resources/" + file);
        splash.Show(false);
        Thread.Sleep(1500);
        splash.Close(new TimeSpan(0, 0, 2));
      }
      catch (Exception)
      {
        throw;
      }
    }

    private void UsbStatusRendering(object sender, EventArgs e)
    {
      // This runs once per rendered frame, so the label follows CpuUsbState without any change
      // event. Any state not listed is shown as disconnected.
      UsbCpuState status = App.Vm.CpuUsbState;
      switch (status)
      {
        default:
        case UsbCpuState.Disconnected:
          {
            this.lblCpuStatus.Content = "Cpu desconectada";
            this.lblCpuStatus.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightCoral);
            break;                        
          }
        case UsbCpuState.Connecting:
          {
            this.lblCpuStatus.Content = $"Cpu conectando ({this._progress}%)";
            // While connecting, the text is redrawn every frame to show the latest _progress, but
            // the brush is replaced only when it is not already Goldenrod.
            if ((this.lblCpuStatus.Foreground as System.Windows.Media.SolidColorBrush).Color != System.Windows.Media.Colors.Goldenrod)
              this.lblCpuStatus.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Goldenrod);
            break;
          }
        case UsbCpuState.Connected:
          {
            this.lblCpuStatus.Content = "Cpu conectada";
            this.lblCpuStatus.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Green);                       
            break;
          }
      }

    }

    /// <summary>
    /// Declared without override, so it hides Window.Content: setting it through a MainWindow
    /// reference swaps only the inner contentControl and leaves the XAML layout in place. Each set
    /// also rebuilds the title text.
    /// </summary>
    public object Content
    {
      get => this.contentControl.Content;
      set
      {
        this.contentControl.Content = value;
        string title = "";
        // MainView gets an empty title; any other view requires SelectedCpuVm to be set.
        if (!(value is Ui.View.MainView))
        { 
          switch (App.Vm.SelectedCpuVm.Info.SourceType)
          {
            case Domain.Models.CpuInfo.Type.Mock:
            case Domain.Models.CpuInfo.Type.File:
              {
                var name = System.IO.Path.GetFileNameWithoutExtension(App.Vm.FileName);
                // A FileName ending in "\dados.xml" gives "dados" and the title "Arquivo: dados ("
                // followed by the CPU name and " )". An empty file name shows only the CPU name
                // after "Arquivo: ".
                if (name.Length > 0)
                {
                  title +=  $"Arquivo: {name} ({App.Vm.SelectedCpuVm.Info.Name} )";
                }
                else
                {
                  title += $"Arquivo: {App.Vm.SelectedCpuVm.Info.Name}";
                }
                break;
              }
            default:
              title += App.Vm.SelectedCpuVm.Info.Name;
              break;
          }          
        }
        tblckTitle.Text = title;
      }
    }

    private void OnCpuConnected()
    {

    }
    private void OnCpuConnecting(int progress)
    {
      this._progress = progress;
    }

    private void OnCpuDisconnected()
    {

    }

    /// <summary>
    /// Thread-pool workers are background threads, so their messages are marshalled with
    /// Dispatcher.Invoke, which waits for completion. Because Show is modal, the worker stays
    /// blocked until the dialog closes and can then read the result.
    /// </summary>
    private void OnAvailableNotice(object sender, DialogViewModel msg)
    {
      // O envio de comandos vem assim do viewmodel.
      // Invocar com Dispatcher quando for outra thread
      if (Thread.CurrentThread.IsBackground)
      {
        Action action = () => {
          var boxThread = new CustomMessageBox(msg);
          boxThread.Show();
        };
        this.Dispatcher.Invoke(action);
      }
      else
      {
        var boxMain = new CustomMessageBox(msg);
        boxMain.Show();
      }
    }
    /// <summary>
    /// _currentView changes even for an unlisted value, which leaves the content as it was. Each
    /// listed value builds a new view instance.
    /// </summary>
    private void ShowView(App.View v)
    {
      this._currentView = v;
      switch (v)
      {
        case App.View.Home:
          {
            this.Content = new Ui.View.MainView();
            break;
          }
        case App.View.Cpu:
          {
            this.Content = new Ui.View.CpuView();
            break;
          }

        case App.View.Formula:
          {
            this.Content = new Ui.View.FormulaView();
            break;
          }
        case App.View.Params:
          {
            this.Content = new Ui.View.ParamsView();
            break;
          }

        case App.View.Textos:
          {
            this.Content = new Ui.View.TextosView();
            break;
          }

        case App.View.Atividade:
          {
            this.Content = new Ui.View.AtividadeView();
            break;
          }

        case App.View.Total:
          {
            this.Content = new Ui.View.TotalView();
            break;
          }

        case App.View.Relatorio:
          {
            this.Content = new Ui.View.RelatorioView();
            break;
          }

        default:
          break;
      }
    }

    /// <summary>
    /// The button only asks the view model to reconnect; the status label picks up the new state on
    /// the next frame.
    /// </summary>
    private void RefreshButton_Click(object sender, RoutedEventArgs e)
    {
      App.Vm.ReconnectUsb();
    }

    protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
    {
    }
  }
}
