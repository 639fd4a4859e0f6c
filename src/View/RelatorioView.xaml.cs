/*
 * Code-behind for a report screen that lists CPU logs filtered by a date range and exports a
 * consumption report to PDF. The date pickers drive DateFilter through the list's default
 * collection view, and every date change or clear refreshes that view. For the PDF, GerarRelatorio
 * builds three WinForms ListViews that hold only column headers and rows, and
 * RealizarCalculoProdutos fills them. GeneratePDF then turns each list into an iTextSharp table,
 * and SalvarPdf writes them under a logo header to a timestamped file in C:/Temp/. The saved path
 * goes into the static filePath, which is then used to open or print the file.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows;
using Sharp.Ui.View;
using iTextSharp.text;
using iTextSharp.text.pdf;
using iTextSharp.text.pdf.draw;
using Sharp.Domain.ViewModels;
using Sharp.Domain.Factories;
using Application = System.Windows.Application;
using DataTable = System.Data.DataTable;
using DataView = System.Data.DataView;
using ListView = System.Windows.Forms.ListView;
using MessageBox = System.Windows.MessageBox;
using ComboBox = System.Windows.Controls.ComboBox;
using DataGrid = System.Windows.Controls.DataGrid;
using Label = System.Windows.Controls.Label;
using TabItem = System.Windows.Controls.TabItem;
using System.Windows.Threading;
using System.Windows.Data;
using CurrencyTextBoxControl;
using System.Windows.Media;

namespace Sharp.Ui.View
{
    /// <summary>
    /// Interação lógica para RelatorioView.xaml
    /// </summary>
    public partial class RelatorioView
    {
        #region Fields

        #region Private

        /// <summary>
        /// Green fill for the period cell and every header cell in the report tables.
        /// </summary>
        private readonly BaseColor _backgroundColor = new BaseColor(54, 170, 61);
        private CpuViewModel _cpuVm;
        private System.Drawing.Font printFont;
        private StreamReader streamToPrint;

        /// <summary>
        /// Static so that PrinterFile, which is static, can read the path SalvarPdf wrote last.
        /// </summary>
        private static String filePath;

        /// <summary>
        /// A horizontal rule across the full text width, used once below the report title.
        /// </summary>
        private iTextSharp.text.pdf.draw.LineSeparator _ls = new iTextSharp.text.pdf.draw.LineSeparator()
        {
            Percentage = 100,

        };
        #endregion

        #endregion

        #region Constructor

        public RelatorioView()
        {
            InitializeComponent();

            Loaded += OnLoaded;

            ICollectionView view = CollectionViewSource.GetDefaultView(lv.ItemsSource);
            // The filter sits on the shared default view, so the Refresh calls in the date and
            // clear handlers re-run DateFilter over every item.
            view.Filter = DateFilter;
        }


        
        
        #endregion

        #region Events

        #region Private

        /// <summary>
        /// With both dates set, an item passes when its date is on or after the start day and its
        /// timestamp is no later than 23:59:59 on the end day. For example, end 10/05 lets 10/05
        /// 18:30 through but not 11/05 00:00. With only one date set, only that bound applies, and
        /// with none, every item is shown.
        /// </summary>
        private bool DateFilter(object item)
        {
            DateTime comparisonDate = (item as ILogDTO).Date;

            //Exibe entre as duas datas
            if (dtpIni.SelectedDate != null && dtpFinal.SelectedDate != null)
                return comparisonDate.Date >= dtpIni.SelectedDate.Value.Date && comparisonDate <= dtpFinal.SelectedDate.Value.AddHours(23).AddMinutes(59).AddSeconds(59);
            //Exibe a partir da data inicial
            if (dtpIni.SelectedDate != null)
                return comparisonDate.Date >= dtpIni.SelectedDate.Value.Date;
            //Exibe até a data final
            if (dtpFinal.SelectedDate != null)
                return comparisonDate.Date <= dtpFinal.SelectedDate.Value.Date.AddHours(23).AddMinutes(59).AddSeconds(59);
            return true;
        }
        /// <summary>
        /// _cpuVm is taken from the DataContext here rather than in the constructor, and
        /// ReadProductValues runs only after it is set. The DataContext must be an AppViewModel.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            _cpuVm = (DataContext as AppViewModel).SelectedCpuVm;

            ReadProductValues();
        }
        private void ButtonApagarTudo_Click(object sender, RoutedEventArgs e)
        {
            // The view is refreshed by hand right after clearing so the list shows the emptied
            // log.
            _cpuVm.Relatorio.Logs.Clear();
            CollectionViewSource.GetDefaultView(lv.ItemsSource).Refresh();
        }
        private void ButtonVoltar_Click(object sender, RoutedEventArgs e)
        {
            App.SetNextView(App.View.Cpu);
        }

        private void ButtonPDF_Click(object sender, RoutedEventArgs e)
        {
            // GeneratePDF's printer flag is left at false, so this path always opens the saved
            // file rather than printing it.
            GerarRelatorio(true);
        }

        /// <summary>
        /// The ListViews serve only as row containers and are never shown. Their column count sets
        /// the PDF column count, but the pixel widths given here do not carry over to the PDF
        /// tables. When gerarPdf is false, the lists are filled and nothing else happens.
        /// </summary>
        private void GerarRelatorio(bool gerarPdf)
        {
            ListView listViewProdutos = new ListView();
            listViewProdutos.GridLines = true;
            listViewProdutos.FullRowSelect = false;

            listViewProdutos.Columns.Add("Produto", 100);
            listViewProdutos.Columns.Add("Volume(L)", 70);
            listViewProdutos.Columns.Add("Valor", 70);




            ListView listViewFormulas = new ListView();
            listViewFormulas.GridLines = true;
            listViewFormulas.FullRowSelect = false;


            // The first formulas column has a blank header, so its header cell in the PDF is green
            // but empty.
            listViewFormulas.Columns.Add("", 100);
            listViewFormulas.Columns.Add("Execuções", 70);
            listViewFormulas.Columns.Add("Cancelamentos", 70);
            listViewFormulas.Columns.Add("Custo p/ exec.", 70);
            listViewFormulas.Columns.Add("Custo total", 70);


            ListView listViewCapacidaeMaquina = new ListView();
            listViewCapacidaeMaquina.GridLines = true;
            listViewCapacidaeMaquina.FullRowSelect = false;

            // Both capacity headers are blank, and TabelaCapacidadeMaquina emits no header row, so
            // this table has data rows only.
            listViewCapacidaeMaquina.Columns.Add("", 100);
            listViewCapacidaeMaquina.Columns.Add("", 100);


            RealizarCalculoProdutos(listViewProdutos, listViewFormulas, listViewCapacidaeMaquina);
            if (gerarPdf)
                GeneratePDF(listViewProdutos, listViewFormulas, listViewCapacidaeMaquina);
        }

        private void ButtonImpressao_Click(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("EVENTO EM DESENVOLVIMENTO...");
        }


        private void SelectedDateChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            CollectionViewSource.GetDefaultView(lv.ItemsSource).Refresh();
        }
        #endregion

        /// <summary>
        /// The three tables are built before the file is opened, so any error while converting the
        /// lists happens before a PDF is created.
        /// </summary>
        private void GeneratePDF(ListView listViewProdutos, ListView listViewFormulas, ListView listViewCapacidaeMaquina, Boolean printer = false)
        {
            var pdfTabelaProdutos = TabelaProdutos(listViewProdutos);
            var pdfTabelaFormulas = TabelaFormulas(listViewFormulas);
            var pdfTabelaCapacidadeMaquina = TabelaCapacidadeMaquina(listViewCapacidaeMaquina);

            SalvarPdf(printer, pdfTabelaProdutos, pdfTabelaFormulas, pdfTabelaCapacidadeMaquina);
        }

        private void SalvarPdf(bool printer, PdfPTable pdfTabelaProdutos, PdfPTable pdfTabelaFormulas, PdfPTable pdfTabelaCapacidadeMaquina)
        {

            var directoriPdf = "C:/Temp/";
            if (!Directory.Exists(directoriPdf))
            {
                Directory.CreateDirectory(directoriPdf);
            }

            // The name has one-second resolution, so two reports made in the same second share a
            // name and FileMode.Create overwrites the first.
            using (var fs = new FileStream(directoriPdf + "Relatorio_Consumo_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_.pdf", FileMode.Create))
            {
                var document = new iTextSharp.text.Document(PageSize.A4, 40, 40, 40, 40);
                PdfWriter writer = PdfWriter.GetInstance(document, fs);

                document.Open();

                PdfPTable table = new PdfPTable(2);
                table.WidthPercentage = 100;
                // These widths are relative, so the logo column gets about 16% and the title about
                // 84% of the full-width table.
                table.SetWidths(new float[] { 150, 800 });


                Phrase phrase = new Paragraph();
                Chunk c = new Chunk("Vallevan Plus", TitleFont(22));
                phrase.Add(c);
                c = new Chunk("        Relatório de Consumo", TitleFont(18));
                phrase.Add(c);

                // GetLogo returns the image as Base64, and it is decoded straight back to bytes
                // here for iTextSharp.
                var image = Image.GetInstance(Convert.FromBase64String(GetLogo()));
                image.ScaleAbsolute(70, 70);
                PdfPCell cell = new PdfPCell(image);
                cell.BorderWidth = 0f;
                cell.HorizontalAlignment = Element.ALIGN_CENTER;
                cell.VerticalAlignment = PdfPCell.ALIGN_TOP;
                cell.UseAscender = true;
                table.AddCell(cell);


                cell = new PdfPCell(phrase);
                cell.BorderWidth = 0f;
                cell.Colspan = 1;
                cell.VerticalAlignment = PdfPCell.ALIGN_MIDDLE;
                table.AddCell(cell);

                document.Add(table);


                document.Add(BreakLine(4));
                document.Add(_ls);
                document.Add(BreakLine(6));

                document.Add(pdfTabelaProdutos);

                document.Add(BreakLine(6));

                document.Add(pdfTabelaFormulas);


                document.Add(BreakLine(6));

                document.Add(pdfTabelaCapacidadeMaquina);
                // Closing the document flushes the PDF into the stream, so it has to come before
                // fs.Close and before the file is opened or printed.
                document.Close();


                fs.Close();
                // FileStream.Name gives the full path of the file just written, which the open or
                // print step below reads.
                filePath = fs.Name;


            }


            if (printer)
            {
                PrinterFile();
            }
            else
            {
                // Hands the saved path to Process.Start so the finished PDF is opened for viewing.
                Process.Start(filePath);
            }
        }

        private PdfPTable TabelaProdutos(ListView listViewProdutos)
        {

            // One column per list column; the period cell below spans them all.
            PdfPTable pdfTable = new PdfPTable(listViewProdutos.Columns.Count);
            pdfTable.HorizontalAlignment = Element.ALIGN_CENTER;
            pdfTable.DefaultCell.Padding = 3;
            pdfTable.WidthPercentage = 100;
            // This overrides the ALIGN_CENTER set two lines earlier, so the table is left-aligned.
            // It has no visible effect at 100% width.
            pdfTable.HorizontalAlignment = Element.ALIGN_LEFT;
            pdfTable.DefaultCell.BorderWidth = 1;

            var periodoConsumo = "Geral";
            // The label shows a range only when both dates are picked. A single picked date still
            // prints "Geral".
            if (dtpIni.SelectedDate != null && dtpFinal.SelectedDate != null)
            {
                periodoConsumo = dtpIni.SelectedDate.Value.ToString("dd/MM/yyyy") + " à " + dtpFinal.SelectedDate.Value.ToString("dd/MM/yyyy");
            }
            PdfPCell cell = new PdfPCell(new Phrase("Período: " + periodoConsumo));
            cell.BackgroundColor = _backgroundColor;
            cell.Colspan = listViewProdutos.Columns.Count;

            pdfTable.AddCell(cell);



            foreach (System.Windows.Forms.ColumnHeader column in listViewProdutos.Columns)
            {


                PdfPCell cell1 = new PdfPCell(new Phrase(column.Text));
                cell1.HorizontalAlignment = PdfPCell.ALIGN_CENTER;
                cell1.BackgroundColor = _backgroundColor;

                pdfTable.AddCell(cell1);
            }


            // cont starts at 1, so the first data row is white, the second light grey, and so on.
            int cont = 1;
            foreach (System.Windows.Forms.ListViewItem itemRow in listViewProdutos.Items)
            {
                // The loop stops one short of SubItems.Count, so each row contributes every
                // subitem except its last. The row must therefore carry exactly one more subitem
                // than the table has columns, or cells shift into the next row.
                for (int i = 0; i < itemRow.SubItems.Count - 1; i++)
                {
                    var corLinha = BaseColor.White;
                    if (cont % 2 == 0)
                    {
                        corLinha = new BaseColor(230, 230, 230);
                    }


                    PdfPCell cell1 = new PdfPCell(new Phrase(itemRow.SubItems[i].Text));
                    cell1.BackgroundColor = corLinha;
                    pdfTable.AddCell(cell1);
                }

                cont++;
            }

            return pdfTable;
        }

        private PdfPTable TabelaFormulas(ListView listViewFormulas)
        {
            PdfPTable pdfTable = new PdfPTable(listViewFormulas.Columns.Count);

            pdfTable.HorizontalAlignment = Element.ALIGN_CENTER;
            pdfTable.DefaultCell.Padding = 3;
            pdfTable.WidthPercentage = 100;
            pdfTable.HorizontalAlignment = Element.ALIGN_LEFT;
            pdfTable.DefaultCell.BorderWidth = 1;

            foreach (System.Windows.Forms.ColumnHeader column in listViewFormulas.Columns)
            {
                PdfPCell cell = new PdfPCell(new Phrase(column.Text));
                cell.HorizontalAlignment = PdfPCell.ALIGN_CENTER;
                cell.BackgroundColor = _backgroundColor;
                pdfTable.AddCell(cell);
            }

            int cont = 1;
            foreach (System.Windows.Forms.ListViewItem itemRow in listViewFormulas.Items)
            {
                // Unlike the products table, every subitem is written here, so each row needs
                // exactly as many subitems as there are columns.
                for (int i = 0; i < itemRow.SubItems.Count; i++)
                {
                    var corLinha = BaseColor.White;
                    if (cont % 2 == 0)
                    {
                        corLinha = new BaseColor(230, 230, 230);
                    }
                    PdfPCell cell = new PdfPCell(new Phrase(itemRow.SubItems[i].Text));
                    cell.BackgroundColor = corLinha;
                    pdfTable.AddCell(cell);
                }
                cont++;
            }

            return pdfTable;
        }

        private PdfPTable TabelaCapacidadeMaquina(ListView listViewCapacidadeMaquina)
        {
            PdfPTable pdfTable = new PdfPTable(listViewCapacidadeMaquina.Columns.Count);

            pdfTable.HorizontalAlignment = Element.ALIGN_CENTER;
            pdfTable.DefaultCell.Padding = 3;
            pdfTable.WidthPercentage = 100;
            pdfTable.HorizontalAlignment = Element.ALIGN_LEFT;
            pdfTable.DefaultCell.BorderWidth = 1;




            int cont = 1;
            foreach (System.Windows.Forms.ListViewItem itemRow in listViewCapacidadeMaquina.Items)
            {
                // Every cell is white here. cont is incremented but never used for shading.
                for (int i = 0; i < itemRow.SubItems.Count; i++)
                {
                    var corLinha = BaseColor.White;
                    PdfPCell cell = new PdfPCell(new Phrase(itemRow.SubItems[i].Text));
                    cell.BackgroundColor = corLinha;
                    pdfTable.AddCell(cell);
                }
                cont++;
            }

            return pdfTable;
        }

        /// <summary>
        /// The splash screen's logo, as Base64.
        /// </summary>
        private static string GetLogo()
        {
            // Reads the logo bundled with the application as a relative pack resource and copies
            // it whole into memory.
            using (var logo = Application.GetResourceStream(new Uri("Resources/VallevanLogo.jpg", UriKind.Relative)).Stream)
            using (var bytes = new MemoryStream())
            {
                logo.CopyTo(bytes);
                return Convert.ToBase64String(bytes.ToArray());
            }
        }

        private static Font TitleFont(float size)
        {
            return FontFactory.GetFont(FontFactory.HELVETICA_BOLD, size);
        }

        /// <summary>
        /// An empty paragraph giving the given points of space.
        /// </summary>
        private static Paragraph BreakLine(float points)
        {
            // The first argument is the leading, so a paragraph holding a single space adds
            // roughly that many points of vertical gap.
            return new Paragraph(points, " ");
        }

        private static void PrinterFile()
        {
            // The "print" verb relies on the shell having a registered print action for PDF files,
            // and it sends the file to the default printer without a dialog.
            Process.Start(new ProcessStartInfo(filePath) { Verb = "print", UseShellExecute = true, CreateNoWindow = true });
        }

        #endregion
    }
}
