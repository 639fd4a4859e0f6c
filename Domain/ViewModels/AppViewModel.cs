using Sharp.Domain.Factories;
using Sharp.Domain.Models;
using Sharp.Infra.Common;
using Sharp.Infra.Services.Services;
using Sharp.Infra.ViewModelHelpers;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;

namespace Sharp.Domain.ViewModels
{
    /// <summary>
    /// The program's view model: the CPU being edited, its file, the USB CPU and the backup.
    /// Every mention of DialogViewModel stays in the small helpers at the end, which run only when
    /// the UI listens to Message.
    /// </summary>
    public class AppViewModel : ViewModelBase
    {
        private static readonly string BackupPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Sharp", "backup.xml");

        private readonly UsbCpuService _usb;
        private CpuViewModel _selectedCpuVm;

        public event Action<int> OnCpuConnecting;
        public event Action OnCpuConnected;
        public event Action OnCpuDisconnected;
        public event EventHandler<DialogViewModel> Message;

        public bool AdmMode { get; set; }

        /// <summary>
        /// The file of the CPU being edited; "" when it has none.
        /// </summary>
        public string FileName { get; private set; } = "";

        public CpuViewModel SelectedCpuVm
        {
            get => _selectedCpuVm;
            private set { _selectedCpuVm = value; OnPropertyChanged(); }
        }

        public UsbCpuState CpuUsbState { get; private set; }

        public RelayCommandAsync<object> NewCpuViewModel { get; }

        /// <summary>
        /// Parameter: the path of the file to open.
        /// </summary>
        public RelayCommandAsync<string> OpenCpuViewModel { get; }

        /// <summary>
        /// Parameter: the path to save the selected CPU to.
        /// </summary>
        public RelayCommandAsync<string> SaveCpuViewModel { get; }

        /// <summary>
        /// Reads the connected CPU's data and selects it.
        /// </summary>
        public RelayCommandAsync<object> EditConnectedCpu { get; }

        /// <summary>
        /// Writes the selected CPU's data to the connected CPU.
        /// </summary>
        public RelayCommandAsync<object> SendToConnectedCpu { get; }

        public AppViewModel() : this(new UsbCpuService())
        {
        }

        public AppViewModel(UsbCpuService usb)
        {
            _usb = usb;
            NewCpuViewModel = new RelayCommandAsync<object>(o => Select(CpuFactory.New(), ""));
            OpenCpuViewModel = new RelayCommandAsync<string>(ExecuteOpen);
            SaveCpuViewModel = new RelayCommandAsync<string>(ExecuteSave);
            EditConnectedCpu = new RelayCommandAsync<object>(o => ExecuteEditConnectedCpu(), o => CpuUsbState == UsbCpuState.Connected);
            SendToConnectedCpu = new RelayCommandAsync<object>(o => ExecuteSendToConnectedCpu(), o => CpuUsbState == UsbCpuState.Connected);
            ReconnectUsb();
        }

        public string GetAppVersionString()
        {
            return EntryAssembly.GetName().Version.ToString();
        }

        public string GetAppVersionDateString()
        {
            return File.GetLastWriteTime(EntryAssembly.Location).ToString("dd/MM/yyyy");
        }

        private static Assembly EntryAssembly => Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();

        /// <summary>
        /// One attempt to find the CPU on the USB ports, on a background task.
        /// </summary>
        public Task ReconnectUsb()
        {
            CpuUsbState = UsbCpuState.Connecting;
            OnCpuConnecting?.Invoke(0);
            return Task.Run(() =>
            {
                bool connected = _usb.Connect(progress => OnCpuConnecting?.Invoke(progress));
                SetUsbState(connected ? UsbCpuState.Connected : UsbCpuState.Disconnected);
            });
        }

        public void SaveBackup()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(BackupPath));
            new XElement("Backup", new XAttribute("FileName", FileName), XElement.Parse(CpuFactory.ToXml(SelectedCpuVm.Model))).Save(BackupPath);
        }

        public void LoadBackup()
        {
            var backup = XElement.Load(BackupPath);
            Select(CpuFactory.FromXml(backup.Elements().First().ToString()), backup.Attribute("FileName").Value);
        }

        public void IgnoreBackup()
        {
            File.Delete(BackupPath);
        }

        private void Select(Cpu cpu, string fileName)
        {
            SelectedCpuVm = new CpuViewModel(cpu);
            FileName = fileName;
        }

        private void ExecuteOpen(string path)
        {
            var cpu = CpuFactory.Load(path);
            cpu.Info.SourceType = CpuInfo.Type.File;
            Select(cpu, path);
        }

        private void ExecuteSave(string path)
        {
            CpuFactory.Save(SelectedCpuVm.Model, path);
            FileName = path;
        }

        private void ExecuteEditConnectedCpu()
        {
            try
            {
                var cpu = CpuFactory.FromXml(Transfer("Lendo a cpu", _usb.Read));
                cpu.Info.SourceType = CpuInfo.Type.UsbCpu;
                cpu.Info.Name = _usb.CpuName;
                Select(cpu, "");
            }
            catch (Exception ex)
            {
                SelectedCpuVm = null;
                TransferFailed(ex);
            }
        }

        private void ExecuteSendToConnectedCpu()
        {
            try
            {
                var data = CpuFactory.ToXml(SelectedCpuVm.Model);
                Transfer("Enviando para a cpu", progress => { _usb.Write(data, progress); return null; });
            }
            catch (Exception ex)
            {
                TransferFailed(ex);
            }
        }

        private void TransferFailed(Exception ex)
        {
            _usb.Disconnect();
            SetUsbState(UsbCpuState.Disconnected);
            if (Message != null)
            {
                ShowError(ex.GetBaseException().Message);
            }
        }

        private void SetUsbState(UsbCpuState state)
        {
            CpuUsbState = state;
            if (state == UsbCpuState.Connected)
                OnCpuConnected?.Invoke();
            else
                OnCpuDisconnected?.Invoke();
        }

        /// <summary>
        /// Moves the data; while the UI listens, it runs on a task behind a progress dialog.
        /// </summary>
        private string Transfer(string title, Func<Action<int>, string> transfer)
        {
            return Message == null ? transfer(progress => { }) : TransferWithDialog(title, transfer);
        }

        /// <summary>
        /// The dialog blocks the UI thread while it is shown; the task closes it by setting Result
        /// through the UI's context, so the dialog is already listening when that arrives.
        /// </summary>
        private string TransferWithDialog(string title, Func<Action<int>, string> transfer)
        {
            var context = SynchronizationContext.Current ?? new SynchronizationContext();
            var dialog = new DialogViewModel { Title = title, Text = "Aguarde...", MaxProgress = 100, ResultOptions = MessageBoxButton.OK, Type = MessageBoxImage.Information };
            var task = Task.Run(() =>
            {
                try
                {
                    return transfer(progress => dialog.CurrentProgress = progress);
                }
                finally
                {
                    context.Post(state => dialog.Result = MessageBoxResult.OK, null);
                }
            });
            Message(this, dialog);
            return task.Result;
        }

        private void ShowError(string text)
        {
            Message(this, new DialogViewModel { Title = "Erro", Text = text, ResultOptions = MessageBoxButton.OK, Type = MessageBoxImage.Error });
        }
    }
}
