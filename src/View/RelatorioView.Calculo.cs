/*
 * Builds a chemical-consumption and cost report from the log entries that pass the date filter and
 * stores the results in the view model's report collections. RealizarCalculoProdutos first tallies
 * executed and cancelled runs per formula from the log descriptions. It then adds every registered
 * formula that has no runs yet. Next it asks CalcularProdutosDosadosNaFormula for each formula's
 * per-product dosing and prices it with the eight unit-price text boxes. Finally it fills the
 * Consumos, Formulas and Capacidade report data and any ListViews passed in.
 */
using Microsoft.Win32;
using Sharp.Domain.Models;
using Sharp.Domain.ViewModels;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using ListView = System.Windows.Forms.ListView;
using ListViewItem = System.Windows.Forms.ListViewItem;
using UserControl = System.Windows.Controls.UserControl;

namespace Sharp.Ui.View
{
    /// <summary>
    /// Interaction logic for RelatorioView.xaml
    /// </summary>
    public partial class RelatorioView : UserControl
    {
        /// <summary>
        /// Each ListView argument is optional; a null one is skipped, but the Consumos report
        /// entries are always rebuilt. The Capacidade entries are rebuilt only when
        /// listViewCapacidade is given, and its cost row depends on listViewFormulas also being
        /// given.
        /// </summary>
        private void RealizarCalculoProdutos(ListView listView = null, ListView listViewFormulas = null, ListView listViewCapacidade = null)

        {
            // The report collections are cleared first so repeated calls rebuild the report from
            // scratch instead of adding to the previous counts. A null collection is left as it
            // is, but the later Add calls on Formulas and Consumos would then fail.
            if (_cpuVm.Relatorio.Consumos != null && _cpuVm.Relatorio.Consumos.Any())
            {
                _cpuVm.Relatorio.Consumos.Clear();
            }

            if (_cpuVm.Relatorio.Formulas != null && _cpuVm.Relatorio.Formulas.Any())
            {
                _cpuVm.Relatorio.Formulas.Clear();
            }

            if (_cpuVm.Relatorio.Capacidade != null && _cpuVm.Relatorio.Capacidade.Any())
            {
                _cpuVm.Relatorio.Capacidade.Clear();
            }


            // Only log entries accepted by DateFilter take part in the report, so the tallies
            // below cover the selected period only.
            var relatorioItems = new List<ILogDTO>();
            foreach (ILogDTO item in lv.ItemsSource)
            {
                if (DateFilter(item))
                    relatorioItems.Add(item);
            }

            // Running totals of dosed amount for product slots 1 to 8, summed over all executed
            // runs and kept in the same scale as CalcularProdutosDosadosNaFormula returns.
            var quimico1Count = 0;
            var quimico2Count = 0;
            var quimico3Count = 0;
            var quimico4Count = 0;
            var quimico5Count = 0;
            var quimico6Count = 0;
            var quimico7Count = 0;
            var quimico8Count = 0;

            var result =
                relatorioItems.GroupBy(s => s.Description.Substring(0, 3)).Select(
                    g => new { First = g.Key, Count = g.Count() / 2 }).ToList();

            // Walks the filtered log and counts finished and cancelled runs per formula key. An
            // entry whose description contains neither marker is ignored.
            foreach (var re in relatorioItems)
            {
                if (re.Description.Contains("terminou"))
                {
                    // The key is the text before the first '-', so a description such as "R3-..."
                    // yields the key "R3".
                    var formula = _cpuVm.Relatorio.Formulas.FirstOrDefault(x => x.Key == re.Description.Split('-').FirstOrDefault());
                    if (formula == null)
                    {
                        // The formula is looked up by the number after the 'R' as a 1-based
                        // position, so "R3" reads _cpuVm.Formulas[2]. A key that is not 'R' plus
                        // digits makes int.Parse throw.
                        var receitaModel = _cpuVm.Formulas[int.Parse(re.Description.Split('-').FirstOrDefault().Replace("R", "")) - 1];
                        _cpuVm.Relatorio.Formulas.Add(new FormulaDTO
                        {
                            Key = re.Description.Split('-').FirstOrDefault(),
                            Formula = receitaModel.Model.Nome.Trim(),
                            Passos = receitaModel.Model.Passos,
                            Executados = 1
                        });
                    }
                    else
                    {
                        formula.Executados++;
                    }
                }
                else if (re.Description.Contains("cancel"))
                {
                    // This branch mirrors the "terminou" one but counts cancellations. Because
                    // "terminou" is tested first, a description containing both words counts only
                    // as executed.
                    var formula = _cpuVm.Relatorio.Formulas.FirstOrDefault(x => x.Key == re.Description.Split('-').FirstOrDefault());
                    if (formula == null)
                    {
                        var receitaModel = _cpuVm.Formulas[int.Parse(re.Description.Split('-').FirstOrDefault().Replace("R", "")) - 1];
                        _cpuVm.Relatorio.Formulas.Add(new FormulaDTO
                        {
                            Key = re.Description.Split('-').FirstOrDefault(),
                            Formula = receitaModel.Model.Nome.Trim(),
                            Passos = receitaModel.Model.Passos,
                            Cancelados = 1
                        });
                    }
                    else
                    {
                        formula.Cancelados++;
                    }
                }
            }

            // Adds every registered formula that no log entry mentioned, matched by trimmed name,
            // so the formula table lists all formulas. These entries have a null Key and are
            // therefore skipped by the cost loop below.
            foreach (var receitaModel in _cpuVm.Formulas)
            {
                if (_cpuVm.Relatorio.Formulas.FirstOrDefault(x => x.Formula.Trim() == receitaModel.Model.Nome.Trim()) == null)
                {
                    _cpuVm.Relatorio.Formulas.Add(new FormulaDTO
                    {
                        Formula = receitaModel.Model.Nome.Trim(),
                        Passos = receitaModel.Model.Passos,
                        Executados = 0,
                        Cancelados = 0
                    });
                }
            }

            // From here each keyed formula gets its per-execution and total cost, and the product
            // totals are accumulated.
            System.Console.WriteLine("Iniciou calculo de químicos");
            foreach (var re in _cpuVm.Relatorio.Formulas)
            {
                // Only entries created from log keys have a Key starting with "R". Its digits give
                // the 1-based formula position, for example "R12" becomes 12.
                if (re.Key != null && re.Key.StartsWith("R"))
                {
                    var result2 = CalcularProdutosDosadosNaFormula(int.Parse(re.Key.Substring(1)));
                    // When VolumePorKg is set, the dosing values are per kilogram. They are scaled
                    // by the machine capacity parameter, parsed as an int, so with capacity 50 a
                    // dose of 20 becomes 1000.
                    if (_cpuVm.Model.Params.VolumePorKg)
                    {
                        var capacidade = int.Parse(_cpuVm.Params.Parametros.FirstOrDefault(x => x.DisplayMember.Contains("Capacidade")).Value);
                        result2 = result2.Select(d => d * capacidade).ToArray();
                    }

                    // Each product's amount is divided by 1000 and multiplied by the unit price
                    // typed in the matching text box. A dose of 1500 at price 4 costs 1.5 × 4 = 6.
                    var quimico1Total = result2[0] / 1000D * double.Parse(txtQuimico1.Number + "");
                    var quimico2Total = result2[1] / 1000D * double.Parse(txtQuimico2.Number + "");
                    var quimico3Total = result2[2] / 1000D * double.Parse(txtQuimico3.Number + "");
                    var quimico4Total = result2[3] / 1000D * double.Parse(txtQuimico4.Number + "");
                    var quimico5Total = result2[4] / 1000D * double.Parse(txtQuimico5.Number + "");
                    var quimico6Total = result2[5] / 1000D * double.Parse(txtQuimico6.Number + "");
                    var quimico7Total = result2[6] / 1000D * double.Parse(txtQuimico7.Number + "");
                    var quimico8Total = result2[7] / 1000D * double.Parse(txtQuimico8.Number + "");

                    // The cost of one run is the sum of the eight product costs. CustoTotal
                    // multiplies it by the executed count only, so cancelled runs add no cost.
                    re.CustoPorExecucao = quimico1Total + quimico2Total + quimico3Total + quimico4Total + quimico5Total + quimico6Total + quimico7Total +
                                     quimico8Total;
                    re.CustoTotal = re.CustoPorExecucao * re.Executados;

                    // Product totals also weight each dose by Executados, so a formula dosing 300
                    // of product 2 and executed 4 times adds 1200 to slot 2.
                    quimico1Count += result2[0] * re.Executados; 
                    quimico2Count += result2[1] * re.Executados; 
                    quimico3Count += result2[2] * re.Executados; 
                    quimico4Count += result2[3] * re.Executados; 
                    quimico5Count += result2[4] * re.Executados; 
                    quimico6Count += result2[5] * re.Executados; 
                    quimico7Count += result2[6] * re.Executados; 
                    quimico8Count += result2[7] * re.Executados; 

                }
            }
            

            // Period cost per product uses the same /1000 × price rule, applied to the summed
            // totals instead of per formula.
            var resultadoQuimico1 = quimico1Count / 1000D * double.Parse(txtQuimico1.Number + "");
            var resultadoQuimico2 = quimico2Count / 1000D * double.Parse(txtQuimico2.Number + "");
            var resultadoQuimico3 = quimico3Count / 1000D * double.Parse(txtQuimico3.Number + "");
            var resultadoQuimico4 = quimico4Count / 1000D * double.Parse(txtQuimico4.Number + "");
            var resultadoQuimico5 = quimico5Count / 1000D * double.Parse(txtQuimico5.Number + "");
            var resultadoQuimico6 = quimico6Count / 1000D * double.Parse(txtQuimico6.Number + "");
            var resultadoQuimico7 = quimico7Count / 1000D * double.Parse(txtQuimico7.Number + "");
            var resultadoQuimico8 = quimico8Count / 1000D * double.Parse(txtQuimico8.Number + "");


           
            // The grand total is the sum of the eight product costs. It equals the sum of
            // CustoTotal over keyed formulas up to floating-point rounding.
            var sum = resultadoQuimico1 + resultadoQuimico2 + resultadoQuimico3 + resultadoQuimico4 + resultadoQuimico5 + resultadoQuimico6 + resultadoQuimico7 + resultadoQuimico8;
            // Product slot N pairs with Cadastro.Produtos[N-1], so at least eight registered
            // products are required here. Volume holds the scaled amount as plain text, and Valor
            // holds the cost as currency text.
            _cpuVm.Relatorio.Consumos.Add(new ConsumoDTO{Description = _cpuVm.Cadastro.Produtos[0].DisplayMember, Volume = (quimico1Count / 1000D).ToString(), Valor = resultadoQuimico1.ToString("C", CultureInfo.CurrentCulture) });
            _cpuVm.Relatorio.Consumos.Add(new ConsumoDTO { Description = _cpuVm.Cadastro.Produtos[1].DisplayMember, Volume = (quimico2Count / 1000D).ToString(), Valor = resultadoQuimico2.ToString("C", CultureInfo.CurrentCulture) });
            _cpuVm.Relatorio.Consumos.Add(new ConsumoDTO { Description = _cpuVm.Cadastro.Produtos[2].DisplayMember, Volume = (quimico3Count / 1000D).ToString(), Valor = resultadoQuimico3.ToString("C", CultureInfo.CurrentCulture) });
            _cpuVm.Relatorio.Consumos.Add(new ConsumoDTO { Description = _cpuVm.Cadastro.Produtos[3].DisplayMember, Volume = (quimico4Count / 1000D).ToString(), Valor = resultadoQuimico4.ToString("C", CultureInfo.CurrentCulture) });
            _cpuVm.Relatorio.Consumos.Add(new ConsumoDTO { Description = _cpuVm.Cadastro.Produtos[4].DisplayMember, Volume = (quimico5Count / 1000D).ToString(), Valor = resultadoQuimico5.ToString("C", CultureInfo.CurrentCulture) });
            _cpuVm.Relatorio.Consumos.Add(new ConsumoDTO { Description = _cpuVm.Cadastro.Produtos[5].DisplayMember, Volume = (quimico6Count / 1000D).ToString(), Valor = resultadoQuimico6.ToString("C", CultureInfo.CurrentCulture) });
            _cpuVm.Relatorio.Consumos.Add(new ConsumoDTO { Description = _cpuVm.Cadastro.Produtos[6].DisplayMember, Volume = (quimico7Count / 1000D).ToString(), Valor = resultadoQuimico7.ToString("C", CultureInfo.CurrentCulture) });
            _cpuVm.Relatorio.Consumos.Add(new ConsumoDTO { Description = _cpuVm.Cadastro.Produtos[7].DisplayMember, Volume = (quimico8Count / 1000D).ToString(), Valor = resultadoQuimico8.ToString("C", CultureInfo.CurrentCulture) });
            // The closing "Total" row has no Volume and carries only the summed cost.
            _cpuVm.Relatorio.Consumos.Add(new ConsumoDTO { Description = "Total", Valor = sum.ToString("C", CultureInfo.CurrentCulture) });



            // The on-screen product table repeats the Consumos data, one row per product slot in
            // the same order, followed by a TOTAL row.
            if (listView != null)
            {
                listView.Items.Clear();

                // The fourth element is left null.
                string[] row =
                {
                    _cpuVm.Cadastro.Produtos[0].DisplayMember,
                    (quimico1Count / 1000D).ToString(),
                    resultadoQuimico1.ToString("C", CultureInfo.CurrentCulture),
                    null
                };
                var item = new ListViewItem(row);

                listView.Items.Add(item);

                row[0] = _cpuVm.Cadastro.Produtos[1].DisplayMember;
                row[1] = (quimico2Count / 1000D).ToString();
                row[2] = resultadoQuimico2.ToString("C", CultureInfo.CurrentCulture);
                item = new ListViewItem(row);
                listView.Items.Add(item);

                row[0] = _cpuVm.Cadastro.Produtos[2].DisplayMember;
                row[1] = (quimico3Count / 1000D).ToString();
                row[2] = resultadoQuimico3.ToString("C", CultureInfo.CurrentCulture);
                item = new ListViewItem(row);
                listView.Items.Add(item);

                row[0] = _cpuVm.Cadastro.Produtos[3].DisplayMember;
                row[1] = (quimico4Count / 1000D).ToString();
                row[2] = resultadoQuimico4.ToString("C", CultureInfo.CurrentCulture);
                item = new ListViewItem(row);
                listView.Items.Add(item);

                row[0] = _cpuVm.Cadastro.Produtos[4].DisplayMember;  
                row[1] = (quimico5Count / 1000D).ToString();
                row[2] = resultadoQuimico5.ToString("C", CultureInfo.CurrentCulture);
                item = new ListViewItem(row);
                listView.Items.Add(item);

                row[0] = _cpuVm.Cadastro.Produtos[5].DisplayMember;                 
                row[1] = (quimico6Count / 1000D).ToString();
                row[2] = resultadoQuimico6.ToString("C", CultureInfo.CurrentCulture);
                item = new ListViewItem(row);
                listView.Items.Add(item);

                row[0] = _cpuVm.Cadastro.Produtos[6].DisplayMember;                
                row[1] = (quimico7Count / 1000D).ToString();
                row[2] = resultadoQuimico7.ToString("C", CultureInfo.CurrentCulture);
                item = new ListViewItem(row);
                listView.Items.Add(item);

                row[0] = _cpuVm.Cadastro.Produtos[7].DisplayMember;                
                row[1] = (quimico8Count / 1000D).ToString();
                row[2] = resultadoQuimico8.ToString("C", CultureInfo.CurrentCulture);
                item = new ListViewItem(row);
                listView.Items.Add(item);

                row[0] = "TOTAL";
                row[1] = "";
                row[2] = sum.ToString("C", CultureInfo.CurrentCulture);
                item = new ListViewItem(row);
                listView.Items.Add(item);
            }

            // custoTotalPeriodo is summed only while filling listViewFormulas. Without that list
            // it stays 0, and the Capacidade rows then show a zero period cost.
            var custoTotalPeriodo = 0D;
            if (listViewFormulas != null)
            {
                listViewFormulas.Items.Clear();

                foreach (var f in _cpuVm.Relatorio.Formulas)
                {
                    string[] row2 =
                    {
                        f.Formula,
                        f.Executados + "",
                        f.Cancelados + "",
                        f.CustoPorExecucao.ToString("C", CultureInfo.CurrentCulture),
                        f.CustoTotal.ToString("C", CultureInfo.CurrentCulture)
                    };
                    var item2 = new ListViewItem(row2);
                    // This includes the zero-run formulas added earlier, whose CustoTotal was not
                    // set by the cost loop.
                    custoTotalPeriodo += f.CustoTotal;
                    listViewFormulas.Items.Add(item2);
                }
            }

            // The summary rows are written both to the ListView and to Relatorio.Capacidade as
            // label and value pairs, so the same text appears in both.
            if (listViewCapacidade != null)
            {
                listViewCapacidade.Items.Clear();
                string[] row3 =
                {
                   "Capacidade da máquina", _cpuVm.Params.Parametros.FirstOrDefault(x => x.DisplayMember.Contains("Capacidade")).Value + " Kg"
                };
                var item3 = new ListViewItem(row3);
                listViewCapacidade.Items.Add(item3);
                _cpuVm.Relatorio.Capacidade.Add(new KeyValuePair<string,string>(row3[0], row3[1]));

                row3[0] = "Qtde total de execuções";
                // Total executions count finished runs only; cancellations are not included.
                row3[1] = _cpuVm.Relatorio.Formulas.Sum(x => x.Executados) + "";
                item3 = new ListViewItem(row3);
                listViewCapacidade.Items.Add(item3);
                _cpuVm.Relatorio.Capacidade.Add(new KeyValuePair<string, string>(row3[0], row3[1]));

                row3[0] = "Custo total no período";
                row3[1] = custoTotalPeriodo.ToString("C", CultureInfo.CurrentCulture);
                item3 = new ListViewItem(row3);
                listViewCapacidade.Items.Add(item3);
                _cpuVm.Relatorio.Capacidade.Add(new KeyValuePair<string, string>(row3[0], row3[1]));

                row3[0] = "Custo por Kg no período";
                // Cost per kg is period cost ÷ (capacity × total executions). A cost of 120 with
                // capacity 50 and 4 runs gives 120 ÷ 200 = 0.60. With zero runs the double
                // division does not throw but yields a non-finite value.
                row3[1] = (custoTotalPeriodo/(int.Parse(_cpuVm.Params.Parametros.FirstOrDefault(x => x.DisplayMember.Contains("Capacidade")).Value) * _cpuVm.Relatorio.Formulas.Sum(x => x.Executados)) ).ToString("C", CultureInfo.CurrentCulture);
                item3 = new ListViewItem(row3);
                listViewCapacidade.Items.Add(item3);
                _cpuVm.Relatorio.Capacidade.Add(new KeyValuePair<string, string>(row3[0], row3[1]));

            }

            SaveProductValues();

            return;
        }

        /// <summary>
        /// Returns the summed dose per product slot for the formula at the given 1-based position.
        /// Only steps with Id Quimicos count: Arg1 is the 1-based slot (1 to 8) and Arg2w is the
        /// amount added. Two steps (Arg1 2, Arg2w 300) and (Arg1 2, Arg2w 200) give results[1] =
        /// 500. Slots with no step stay 0, and an Arg1 outside 1 to 8 throws
        /// IndexOutOfRangeException.
        /// </summary>
        private int[] CalcularProdutosDosadosNaFormula(int formulaPos)
        {
            var results = new int[8];
            foreach (var p in _cpuVm.Formulas[formulaPos-1].Model.Passos.Where(x => x.Id == PassoId.Quimicos))
            {
                results[p.Arg1-1] += p.Arg2w;
            }
            return results;
        }


    }
}
