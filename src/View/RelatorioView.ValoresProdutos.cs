/*
 * Persists the report view's eight chemical price boxes to productsValues.xml and fills them back
 * from it. txtQuimico_LostFocus calls SaveProductValues, so each focus loss rewrites the whole
 * file with every box's current text. ReadProductValues applies the stored values row by row and
 * swallows any error, so a missing or damaged file leaves the boxes as they were.
 */
using MaterialDesignThemes.Wpf;
using Sharp.Domain.Models;
using Sharp.Domain.ViewModels;
using Sharp.Infra.View;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
namespace Sharp.Ui.View
{
    public partial class RelatorioView : UserControl
    {
        /// <summary>
        /// Writes all eight price boxes to productsValues.xml and replaces the whole file each
        /// time. Each code pairs with a box by number: txtProduto1 goes with txtQuimico1, and so on
        /// up to 8. ReadProductValues matches on those exact strings, so renaming either side stops
        /// values from reloading.
        /// </summary>
        private void SaveProductValues()
        {
            // A relative file name resolves against the process's current working directory, which
            // ReadProductValues uses as well.
            var myWriter = new System.Xml.XmlTextWriter("productsValues.xml", System.Text.Encoding.UTF8);
            // Passing true writes standalone="yes" into the XML declaration.
            myWriter.WriteStartDocument(true);
            myWriter.Formatting = System.Xml.Formatting.Indented;
            myWriter.Indentation = 2;
            myWriter.WriteStartElement("Produtos");
            // i runs from 1 to 8, one Produto element per box; the switch below picks the box for
            // each i, so the default branch is never taken.
            for (int i = 1; i < 9; i++)
            {
                myWriter.WriteStartElement("Produto");
                {
                    myWriter.WriteStartElement("Codigo");
                    // The code is txtProduto followed by the index: i = 3 gives txtProduto3, which
                    // ReadProductValues maps back to txtQuimico3.
                    myWriter.WriteString($"txtProduto{i}");
                    myWriter.WriteEndElement();
                }

                {
                    myWriter.WriteStartElement("Valor");
                    switch (i)
                    {
                        case 1:
                            myWriter.WriteString(txtQuimico1.Text);
                            break;
                        case 2:
                            myWriter.WriteString(txtQuimico2.Text);
                            break;
                        case 3:
                            myWriter.WriteString(txtQuimico3.Text);
                            break;
                        case 4:
                            myWriter.WriteString(txtQuimico4.Text);
                            break;
                        case 5:
                            myWriter.WriteString(txtQuimico5.Text);
                            break;
                        case 6:
                            myWriter.WriteString(txtQuimico6.Text);
                            break;
                        case 7:
                            myWriter.WriteString(txtQuimico7.Text);
                            break;
                        case 8:
                            myWriter.WriteString(txtQuimico8.Text);
                            break;
                        default:
                            break;
                    }

                    myWriter.WriteEndElement();
                }
                myWriter.WriteEndElement();

            }
            myWriter.WriteEndDocument();
            // Close flushes the buffered XML to the file and releases it, so the next save or load
            // can open it.
            myWriter.Close();
        }
        private void ReadProductValues()
        {
            try
            {
                // Load throws when the file is missing or not well-formed, and the catch below
                // then leaves every box unchanged.
                XDocument doc = XDocument.Load("productsValues.xml");

                // Select runs lazily inside the foreach, so a Produto without a Codigo or Valor
                // child throws only when its row is reached; rows before it have already been
                // applied when the catch takes over.
                var lista = doc.Descendants("Produto").Select(p => new
                   {
                       Codigo = p.Element("Codigo").Value,
                       Valor = p.Element("Valor").Value,
                   });

                foreach (var row in lista)
                {
                    // A code that matches no branch is skipped, and if a code repeats, the later
                    // row's value wins.
                    if (row.Codigo == "txtProduto1")
                    {
                        txtQuimico1.Text = row.Valor;
                    }
                    else if (row.Codigo == "txtProduto2")
                    {
                        txtQuimico2.Text = row.Valor;
                    }
                    else if (row.Codigo == "txtProduto3")
                    {
                        txtQuimico3.Text = row.Valor;
                    }
                    else if (row.Codigo == "txtProduto4")
                    {
                        txtQuimico4.Text = row.Valor;
                    }
                    else if (row.Codigo == "txtProduto5")
                    {
                        txtQuimico5.Text = row.Valor;
                    }
                    else if (row.Codigo == "txtProduto6")
                    {
                        txtQuimico6.Text = row.Valor;
                    }
                    else if (row.Codigo == "txtProduto7")
                    {
                        txtQuimico7.Text = row.Valor;
                    }
                    else if (row.Codigo == "txtProduto8")
                    {
                        txtQuimico8.Text = row.Valor;
                    }



                }

            }
            catch (Exception)
            {


            }


        }


        private void txtQuimico_LostFocus(object sender, RoutedEventArgs e)
        {
            SaveProductValues();
        }
    }
}
