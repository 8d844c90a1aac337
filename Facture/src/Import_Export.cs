/*
 * Writes a DataTable to a new .xlsx workbook at a path the user picks in a save dialog. The sheet
 * is named "Export": column names go in row 1 and each data row follows below. Any exception is
 * caught and shown in a message box.
 */
using System;
using System.Data;
using System.Windows;
using ClosedXML.Excel;
using Microsoft.Win32;

namespace Facture_
{
    /// <summary>
    /// Export d'une table vers un classeur Excel (.xlsx).
    /// </summary>
    public class Import_Export
    {
        /// <summary>
        /// Les noms des colonnes en première ligne, puis une ligne par enregistrement, enregistré où l'utilisateur le choisit.
        /// </summary>
        public void Exporter_Exl(DataTable _table)
        {
            try
            {
                SaveFileDialog _dialogue = new SaveFileDialog();
                _dialogue.Filter = "Classeur Excel (*.xlsx)|*.xlsx";
                _dialogue.DefaultExt = ".xlsx";
                // ShowDialog returns a nullable bool, so both a cancel (false) and null end the
                // export before any workbook is created.
                if (_dialogue.ShowDialog() != true) return;
                using (XLWorkbook _classeur = new XLWorkbook())
                {
                    IXLWorksheet _feuille = _classeur.Worksheets.Add("Export");
                    // The loop goes column by column, filling the header and then every value of
                    // that column; ClosedXML indexes from 1, so table column 0 lands in sheet
                    // column 1 and table row 0 in sheet row 2.
                    for (int c = 0; c < _table.Columns.Count; c++)
                    {
                        _feuille.Cell(1, c + 1).Value = _table.Columns[c].ColumnName;
                        for (int r = 0; r < _table.Rows.Count; r++)
                        {
                            object _valeur = _table.Rows[r][c];
                            // Database nulls become empty cells; every other value is converted by
                            // ClosedXML from its runtime type.
                            _feuille.Cell(r + 2, c + 1).Value = _valeur == DBNull.Value ? Blank.Value : XLCellValue.FromObject(_valeur);
                        }
                    }
                    _classeur.SaveAs(_dialogue.FileName);
                }
            }
            catch (Exception _err)
            {
                // A failure in any step, including the final save, ends up here.
                MessageBox.Show(_err.Message, "Facture+ : Export Excel", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
    }
}
