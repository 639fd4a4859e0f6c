/*
 * xUnit tests of the domain view models against simulated CPUs. Each test builds an AppViewModel
 * on a UsbCpuService whose ports are UsbCpuDevice streams, and then drives it through its commands
 * and properties. Together they cover new, saved, opened and imported CPU files, formula editing
 * and ordering, entry of parameters and texts, backups, and a connected CPU that is read, written
 * back or lost. Files go to temporary paths from Path.GetTempFileName.
 */
using Sharp.Domain.Factories;
using Sharp.Domain.Models;
using Sharp.Domain.UsesCases;
using Sharp.Domain.ViewModels;
using Sharp.Infra.Services.Services;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UsbCpu;
using Xunit;

namespace Sharp.Tests
{
    public class DomainTests
    {
        /// <summary>
        /// Port names are "COM" plus the device index, and the open function maps a name back to
        /// its device: "COM1".Substring(3) is "1", which gives devices[1]. The test then waits up
        /// to 5 s for CpuUsbState to leave Connecting. The SpinUntil result is ignored, so a test
        /// could go on while the state is still Connecting.
        /// </summary>
        private static AppViewModel App(params UsbCpuDevice[] devices)
        {
            var names = devices.Select((d, i) => "COM" + i).ToArray();
            var vm = new AppViewModel(new UsbCpuService(() => names, name => devices[int.Parse(name.Substring(3))]));
            SpinWait.SpinUntil(() => vm.CpuUsbState != UsbCpuState.Connecting, 5000);
            return vm;
        }

        /// <summary>
        /// Starts with no devices, so no CPU can be found, and makes a fresh CPU the selected one.
        /// The tests below expect it to hold one formula named "Formula 1" and products named like
        /// "Produto 8".
        /// </summary>
        private static AppViewModel NewCpu()
        {
            var vm = App();
            vm.NewCpuViewModel.Execute(null);
            return vm;
        }

        private static string[] Names(CpuViewModel cpu)
        {
            return cpu.Formulas.Select(f => f.DisplayMember).ToArray();
        }

        /// <summary>
        /// A new CPU has an empty FileName. The log is added to the model and is expected back
        /// through Relatorio after the round trip: save to path, replace the CPU with another new
        /// one, then open path. Index 7 is the eighth product.
        /// </summary>
        [Fact]
        public void ANewCpuSavedAndOpenedAgainKeepsItsData()
        {
            var vm = NewCpu();
            Assert.Equal("", vm.FileName);
            vm.SelectedCpuVm.Model.Logs.Add(new LogDTO { Date = new System.DateTime(2026, 1, 2), Description = "R1-Formula 1 terminou" });
            var path = Path.GetTempFileName();

            vm.SaveCpuViewModel.Execute(path);
            vm.NewCpuViewModel.Execute(null);
            vm.OpenCpuViewModel.Execute(path);

            Assert.Equal(path, vm.FileName);
            Assert.Equal(CpuInfo.Type.File, vm.SelectedCpuVm.Info.SourceType);
            Assert.Equal(new[] { "Formula 1" }, Names(vm.SelectedCpuVm));
            Assert.Equal("Produto 8", vm.SelectedCpuVm.Cadastro.Produtos[7].DisplayMember);
            Assert.Equal("R1-Formula 1 terminou", vm.SelectedCpuVm.Relatorio.Logs.Single().Description);
        }

        /// <summary>
        /// The source CPU is built and saved through CpuFactory directly. Importing it is expected
        /// to bring in formulas, product texts and parameters, while the target's Info name "Minha"
        /// stays. Parameters are shown as text, so a Capacidade of 250 reads back as "250".
        /// </summary>
        [Fact]
        public void ImportTakesFormulasTextsAndParamsAndKeepsInfo()
        {
            var other = CpuFactory.New();
            other.Formulas[0].Nome = "Importada";
            other.Produtos[0] = "Detergente";
            other.Params.Capacidade = 250;
            var path = Path.GetTempFileName();
            CpuFactory.Save(other, path);
            var vm = NewCpu();
            vm.SelectedCpuVm.Info.Name = "Minha";

            vm.SelectedCpuVm.ImportDataCommand.Execute(path);

            var cpu = vm.SelectedCpuVm;
            Assert.Equal(new[] { "Importada" }, Names(cpu));
            Assert.Equal("Detergente", cpu.Cadastro.SelectedItem.Nome);
            Assert.Equal("250", cpu.Params.Parametros.First(p => p.DisplayMember.Contains("Capacidade")).Value);
            Assert.Equal("Minha", cpu.Info.Name);
        }

        /// <summary>
        /// Duplicating the selected formula puts "Copia" at index 1. MoveFormula(1, 1) moves
        /// nothing and returns false; MoveFormula(1, 0) swaps the two, and the model list follows
        /// the shown order. RemoveFormula is disabled for a null argument. Removing index 1, which
        /// is now the selected "Formula 1", clears the selection and leaves only "Copia".
        /// </summary>
        [Fact]
        public void FormulasAreRemovedDuplicatedAndMovedInModelOrder()
        {
            var cpu = NewCpu().SelectedCpuVm;
            cpu.SelectedFormula.Model = cpu.Formulas[0];
            cpu.DuplicateFormulaCommand.Execute(null);
            cpu.Formulas[1].Model.Nome = "Copia";

            Assert.False(cpu.MoveFormula(1, 1));
            Assert.True(cpu.MoveFormula(1, 0));
            Assert.Equal(new[] { "Copia", "Formula 1" }, Names(cpu));
            Assert.Equal(new[] { "Copia", "Formula 1" }, cpu.Model.Formulas.Select(f => f.Nome));

            Assert.False(cpu.RemoveFormula.CanExecute(null));
            cpu.RemoveFormula.Execute(cpu.Formulas[1]);
            Assert.Null(cpu.SelectedFormula.Model);
            Assert.Equal(new[] { "Copia" }, cpu.Model.Formulas.Select(f => f.Nome));
            Assert.Single(cpu.Formulas);
        }

        /// <summary>
        /// Three inserts and one remove leave two steps, and the second is then selected. The model
        /// keeps "Formula 1" until SaveCommand runs, and the list shows "Lavagem" only after
        /// Formulas.Update(). The test expects the steps Quimicos (with its two arguments) and then
        /// Etapa.
        /// </summary>
        [Fact]
        public void AFormulaEditIsSavedIntoTheModelAndShownAfterUpdate()
        {
            var cpu = NewCpu().SelectedCpuVm;
            var edit = new FormulaEditUseCase(cpu.Model, 0);
            edit.Nome = "Lavagem";
            edit.InsertPassoCommand.Execute(null);
            edit.SelectedPassoId = PassoId.Quimicos;
            edit.SelectedPasso.Arg1 = 3;
            edit.SelectedPasso.Arg2w = 200;
            edit.InsertPassoCommand.Execute(null);
            edit.InsertPassoCommand.Execute(null);
            edit.RemovePassoCommand.Execute(null);

            Assert.Equal(2, edit.Passos.Count);
            Assert.Same(edit.Passos[1], edit.SelectedPasso);
            Assert.Equal("Formula 1", cpu.Model.Formulas[0].Nome);

            edit.SaveCommand.Execute(null);
            cpu.Formulas.Update();

            Assert.Equal("Lavagem", cpu.Formulas[0].DisplayMember);
            var passo = cpu.Model.Formulas[0].Passos[0];
            Assert.Equal(new[] { PassoId.Quimicos, PassoId.Etapa }, cpu.Model.Formulas[0].Passos.Select(p => p.Id).ToArray());
            Assert.Equal(3, passo.Arg1);
            Assert.Equal(200, passo.Arg2w);
        }

        /// <summary>
        /// Parameters are entered as text. "180" is stored as 180, "muito" is not a number and
        /// leaves 180 in place, and "Sim" sets VolumePorKg to true. Setting SelectedItem to null
        /// selects the first product again.
        /// </summary>
        [Fact]
        public void ParametersAndTextsAreStoredInTheModel()
        {
            var cpu = NewCpu().SelectedCpuVm;
            var capacidade = cpu.Params.Parametros.First(p => p.DisplayMember.Contains("Capacidade"));
            var volumePorKg = cpu.Params.Parametros.First(p => p.DisplayMember.Contains("Volume por Kg"));

            capacidade.Value = "180";
            capacidade.Value = "muito";
            volumePorKg.Value = "Sim";
            cpu.Cadastro.Produtos[2].Nome = "Amaciante";

            Assert.Equal(180, cpu.Model.Params.Capacidade);
            Assert.True(cpu.Model.Params.VolumePorKg);
            Assert.Equal("Amaciante", cpu.Model.Produtos[2]);
            Assert.Equal("Produtos", cpu.Cadastro.SelectedItem.Category);
            cpu.Cadastro.SelectedItem = null;
            Assert.Same(cpu.Cadastro.Produtos[0], cpu.Cadastro.SelectedItem);
        }

        /// <summary>
        /// The backup holds the file name and the unsaved rename. A second AppViewModel restores it
        /// with source type Mock rather than File. After IgnoreBackup, a second load throws
        /// FileNotFoundException.
        /// </summary>
        [Fact]
        public void ABackupIsSavedLoadedAndIgnored()
        {
            var vm = NewCpu();
            var path = Path.GetTempFileName();
            vm.SaveCpuViewModel.Execute(path);
            vm.SelectedCpuVm.Formulas[0].Model.Nome = "Sem salvar";
            vm.SaveBackup();

            var restored = App();
            restored.LoadBackup();

            Assert.Equal(path, restored.FileName);
            Assert.Equal(CpuInfo.Type.Mock, restored.SelectedCpuVm.Info.SourceType);
            Assert.Equal("Sem salvar", restored.SelectedCpuVm.Formulas[0].DisplayMember);

            restored.IgnoreBackup();
            Assert.Throws<FileNotFoundException>(() => restored.LoadBackup());
        }

        /// <summary>
        /// The device holds the XML of a new CPU and is found on COM0. Editing reads it under the
        /// device's name, and sending writes the changed product back into device.Data.
        /// </summary>
        [Fact]
        public void TheConnectedCpuIsReadEditedAndWrittenBack()
        {
            var device = new UsbCpuDevice("Sharp 01", CpuFactory.ToXml(CpuFactory.New()));
            var vm = App(device);
            Assert.Equal(UsbCpuState.Connected, vm.CpuUsbState);

            vm.EditConnectedCpu.Execute(null);
            Assert.Equal(CpuInfo.Type.UsbCpu, vm.SelectedCpuVm.Info.SourceType);
            Assert.Equal("Sharp 01", vm.SelectedCpuVm.Info.Name);

            vm.SelectedCpuVm.Cadastro.Produtos[0].Nome = "Alvejante";
            vm.SendToConnectedCpu.Execute(null);
            Assert.Equal("Alvejante", CpuFactory.FromXml(device.Data).Produtos[0]);
        }

        /// <summary>
        /// Unplugging after the connection leaves EditConnectedCpu enabled. Running it then fails:
        /// nothing is selected, the state is Disconnected, sending is disabled and
        /// OnCpuDisconnected fires once. Reconnecting finds no CPU, so the state stays
        /// Disconnected.
        /// </summary>
        [Fact]
        public async Task AnUnpluggedCpuLeavesNothingSelectedAndDisconnected()
        {
            var device = new UsbCpuDevice("Sharp 01", "<Cpu/>");
            var vm = App(device);
            int disconnected = 0;
            vm.OnCpuDisconnected += () => disconnected++;
            device.Unplug();

            Assert.True(vm.EditConnectedCpu.CanExecute(null));
            vm.EditConnectedCpu.Execute(null);

            Assert.Null(vm.SelectedCpuVm);
            Assert.Equal(UsbCpuState.Disconnected, vm.CpuUsbState);
            Assert.False(vm.SendToConnectedCpu.CanExecute(null));
            Assert.Equal(1, disconnected);

            await vm.ReconnectUsb();
            Assert.Equal(UsbCpuState.Disconnected, vm.CpuUsbState);
        }
    }
}
