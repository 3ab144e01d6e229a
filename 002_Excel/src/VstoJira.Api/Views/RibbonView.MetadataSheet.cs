/*
 * Writes a hidden metadata sheet that records which Jira configuration and search choices produced
 * a data sheet, then starts the data load. It writes the metadata onto the active sheet, taking
 * every value from the configuration currently selected in the session. The sheet is renamed when
 * needed, hidden, the workbook is cleaned up, and the original data sheet is selected again. It
 * then raises PopulateOfficeDocument under logging and enables the refresh and check buttons.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Tools.Ribbon;
using log4net;
using Microsoft.Office.Interop.Excel;

using StructureMap;

using VstoJira.Api.Helpers;
using VstoJira.Api.Views;
using VstoJira.Plugin.Excel.Forms;

using Excel = Microsoft.Office.Interop.Excel;
using Office = Microsoft.Office.Core;

using VstoJira.Api.Services;


using Panel = System.Windows.Forms.Panel;
using Newtonsoft.Json;

namespace VstoJira.Api.Views
{
    public partial class RibbonView
    {
        /// <summary>
        /// originalIndex is the 1-based Sheets index of the data sheet the metadata describes, and
        /// the caller must have made the metadata sheet active beforehand.
        /// </summary>
        private void CreateMetaDataWorkSheet(Excel.Application excelApp, LoadDataWizardForm oForm, bool metadataIsPresent,int originalIndex)
        {
            // Cells, name and Visible are reached late-bound through dynamic rather than through
            // the typed Worksheet interface.
            var appObject = (dynamic)excelApp.ActiveSheet;
            dynamic sheet = appObject;

            sheet.Cells[1, 1].Value2 =
                "R4J download from" + _configHelper.GetCurrentlySelectedConfigurationFromSession().ConfigurationName;
            // Row 2 holds column labels A to K, and row 3 directly below holds the matching values
            // for the one recorded download.
            sheet.Cells[2, 1].Value2 = "Sheet";
            sheet.Cells[2, 2].Value2 = "Instance Name";
            sheet.Cells[2, 3].Value2 = "URL";
            sheet.Cells[2, 4].Value2 = "Username";
            sheet.Cells[2, 5].Value2 = "Download Date";
            sheet.Cells[2, 6].Value2 = "Selected Fields";
            sheet.Cells[2, 7].Value2 = "Selected Filter";
            sheet.Cells[2, 8].Value2 = "Selected Jql";
            sheet.Cells[2, 9].Value2 = "Selected Project";
            sheet.Cells[2, 10].Value2 = "Selected Tab";
            sheet.Cells[2, 11].Value2 = "Enabled Settings";

            // The data sheet is linked to its metadata by name, so renaming the data sheet later
            // breaks this link.
            sheet.Cells[3, 1].Value2 = excelApp.ActiveWorkbook.Sheets[originalIndex].name;
            sheet.Cells[3, 2].Value2 = _configHelper.GetCurrentlySelectedConfigurationFromSession().ConfigurationName;

            sheet.Cells[3, 3].Value2 = _configHelper.GetCurrentlySelectedConfigurationFromSession().JiraUri().ToString();

            sheet.Cells[3, 4].Value2 = _configHelper.GetCurrentlySelectedConfigurationFromSession().User;
            
            // The date is stored as text in the current culture's format, not as an Excel date
            // value.
            sheet.Cells[3, 5].Value2 = DateTime.Now.ToString();

            sheet.Cells[3, 6].Value2 = _configHelper.GetCurrentlySelectedConfigurationFromSession().SelectedFields;
            sheet.Cells[3, 7].Value2 = _configHelper.GetCurrentlySelectedConfigurationFromSession().SelectedFilter;
            sheet.Cells[3, 8].Value2 = _configHelper.GetCurrentlySelectedConfigurationFromSession().SelectedJql;
            sheet.Cells[3, 9].Value2 = _configHelper.GetCurrentlySelectedConfigurationFromSession().SelectedProject;
            sheet.Cells[3, 10].Value2 = _configHelper.GetCurrentlySelectedConfigurationFromSession().SelectedTab;
            // The three flags share one JSON cell in column K, with each property of SettingFlags
            // serialized under its own name.
            SettingFlags sf = new SettingFlags();
            sf.SavePasswords = _configHelper.GetCurrentlySelectedConfigurationFromSession().StorePassword;
            sf.ShowChangesAsComments = _configHelper.GetCurrentlySelectedConfigurationFromSession().Compare
                .ShowChangesAsExcelComments;
            sf.ShowIssueKeysAsHyperlink = _configHelper.GetCurrentlySelectedConfigurationFromSession().Display
                .ShowIssueKeyHyperlink;
            sheet.Cells[3, 11].Value2 = JsonConvert.SerializeObject(sf);

            // Setting the width on the header range applies it to whole columns A through K.
            sheet.Range["A2", "K2"].ColumnWidth = 15;

            sheet.Range["A2", "K2"].Interior.Color = ColorTranslator.ToOle(Color.LightGray);
            try
            {
               // Renaming is skipped when a metadata sheet already exists, and any rename error is
               // swallowed so hiding and loading still happen.
               if(!metadataIsPresent)
                sheet.name = nameMetadataSheet;
            }
            catch
            {
                // ignored
            }
            sheet.Visible = XlSheetVisibility.xlSheetHidden;

            var sp = new SearchPreferences();
            sp.SelectedFields = _configHelper.GetCurrentlySelectedConfigurationFromSession().SelectedFields;
            sp.SelectedFilter = _configHelper.GetCurrentlySelectedConfigurationFromSession().SelectedFilter;
            sp.SelectedJql = _configHelper.GetCurrentlySelectedConfigurationFromSession().SelectedJql;
            sp.SelectedProject = _configHelper.GetCurrentlySelectedConfigurationFromSession().SelectedProject;
            sp.SelectedTab = _configHelper.GetCurrentlySelectedConfigurationFromSession().SelectedTab;
            // Re-shows and selects whichever sheet Excel now reports as active, so cleanup runs
            // against a visible selection.
            excelApp.ActiveWorkbook.Sheets[excelApp.ActiveSheet.index].Visible = XlSheetVisibility.xlSheetVisible;
            excelApp.ActiveWorkbook.Sheets[excelApp.ActiveSheet.index].Select();

            OfficeExcelService.CleanUpDocument();

            // The original data sheet is reselected so it is the active sheet when
            // PopulateOfficeDocument runs.
            excelApp.ActiveWorkbook.Sheets[originalIndex].Select();
            LoggingHelper.ExecuteAction(() =>
            {
                 // With no subscriber, the null-conditional call does nothing and no data is
                 // loaded.
                 PopulateOfficeDocument?.Invoke();
            },string.Format("Started loading data from Jira using configuration {0}", oForm.Configuration), LogLevel.Info, true);
            // Both buttons are enabled only after the population call has returned.
            _btnRefresh.Enabled = true;
            _btnCheck.Enabled = true;
        }
    }
}
