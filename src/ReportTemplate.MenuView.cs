/*
 * Handles the report window's "View" menu. The selectable-data items add or remove five group
 * boxes in a stack panel that always keeps the order logo, sender address, customers, notice,
 * signature. Each choice is written to the user INI file's GUI section, and
 * CheckVisibilityOfGridMiddleInnerSpitter, or direct width assignments, open or collapse the
 * right-hand column to match. Other handlers re-sort the file entries through a dialog and
 * reselect the entry that was selected before, switch the map provider in the INI file, the cached
 * App.IniFileValues.MapProvider and the status bar, mark the stored language in the language
 * submenu, and reset the language setting to automatic.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;

using Microsoft.Win32;

using Jalnolin.EA20.Storage.USB.Transfer.Library;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Tools;
using Jalnolin.EA20.Storage.USB.Transfer.Report.UC;
using Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window;

namespace Jalnolin.EA20.Storage.USB.Transfer.Report.Desktop
{
	#region Class ReportTemplate

	internal sealed partial class ReportTemplate : Window
	{

        #region Menu "View"

        #region Menu "Selectable Data"

        /// <summary>
        /// Shows or hides the notice group according to the menu item's check state. The insert
        /// index is the number of groups that belong above the notice and are present, so the fixed
        /// order holds whatever else is shown. Example: logo and customers are shown but the sender
        /// address is not, so offset is 2 and the notice goes to index 2, just after customers.
        /// </summary>
        private void menuViewSelectableDataNotice_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so comparing with true treats null like unchecked.
            if (menuViewSelectableDataNotice.IsChecked == true)
            {
                // A WPF element can have only one logical parent, and adding one that is already a
                // child throws, so the insert happens only when the group is absent.
                if (!stackPanelScrollViewerSelectableData.Children.Contains(gbNotice))
                {
                    // Counts only the groups that sit above the notice. The signature group sits
                    // below it and does not affect the index.
                    int offset = 0;

                    if (stackPanelScrollViewerSelectableData.Children.Contains(gbLogo))
                        offset++;

                    if (stackPanelScrollViewerSelectableData.Children.Contains(gbAddressOfSender))
                        offset++;

                    if (stackPanelScrollViewerSelectableData.Children.Contains(gbCustomers))
                        offset++;

                    stackPanelScrollViewerSelectableData.Children.Insert(offset, gbNotice);
                }
            }
            else
            {
                // The remove is guarded the same way, so unchecking an item whose group is already
                // hidden leaves the panel unchanged.
                if (stackPanelScrollViewerSelectableData.Children.Contains(gbNotice))
                {
                    stackPanelScrollViewerSelectableData.Children.Remove(gbNotice);
                }
            }

            // The notice group is stored under the key "ShowSelectedComment". A nullable bool's
            // ToString gives "True" or "False", or an empty string when the value is null.
            IniFile.WriteToIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.GUI, "ShowSelectedComment", menuViewSelectableDataNotice.IsChecked.ToString());

            // Runs after the panel has changed, so the splitter decision sees the new set of
            // groups.
            CheckVisibilityOfGridMiddleInnerSpitter();
        }

        /// <summary>
        /// Same pattern as the notice handler, for the signature/location/date group. It is the
        /// last group, so offset counts all four groups that can sit above it. Example: logo,
        /// customers and notice are shown, so offset is 3 and the signature goes to the end at
        /// index 3.
        /// </summary>
        private void menuViewSelectableDataSignature_Click(object sender, RoutedEventArgs e)
        {
            if (menuViewSelectableDataSignature.IsChecked == true)
            {
                if (!stackPanelScrollViewerSelectableData.Children.Contains(gbSignatureLocationDate))
                {
                    int offset = 0;

                    if (stackPanelScrollViewerSelectableData.Children.Contains(gbLogo))
                        offset++;

                    if (stackPanelScrollViewerSelectableData.Children.Contains(gbAddressOfSender))
                        offset++;

                    if (stackPanelScrollViewerSelectableData.Children.Contains(gbCustomers))
                        offset++;
                    
                    // The notice check is the one extra step compared with the notice handler,
                    // because the notice comes before the signature in the panel order.
                    if (stackPanelScrollViewerSelectableData.Children.Contains(gbNotice))
                        offset++;

                    stackPanelScrollViewerSelectableData.Children.Insert(offset, gbSignatureLocationDate);
                }
            }
            else
            {
                if (stackPanelScrollViewerSelectableData.Children.Contains(gbSignatureLocationDate))
                {
                    stackPanelScrollViewerSelectableData.Children.Remove(gbSignatureLocationDate);
                }
            }

            // Saves the new state so it is kept under the key "ShowSelectedSignatureLocationDate".
            IniFile.WriteToIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.GUI, "ShowSelectedSignatureLocationDate", menuViewSelectableDataSignature.IsChecked.ToString());

            // Opens or collapses the right column now that the signature group has been added or
            // removed.
            CheckVisibilityOfGridMiddleInnerSpitter();
        }
        #endregion
        #region Menu "Measurements"

        private void menuViewMeasurements_SubmenuOpened(object sender, RoutedEventArgs e)
        { }

        /// <summary>
        /// Opens the sorting dialog with the stored order and field, converted into the dialog's
        /// own enum types. After the dialog is confirmed, it reads the radio buttons back. Only if
        /// the order or the field changed does it call SortFileEntries and then reselect the file
        /// that was selected before. Closing or cancelling the dialog leaves the sorting unchanged.
        /// </summary>
        private void menuViewMeasurementsSorting_Click(object sender, RoutedEventArgs e)
        {
            SORT_ORDER order = ReadSortingOrderFromIni();
            SORT_FIELD field = ReadSortingFieldFromIni();
            // The dialog is disposable, so the using block disposes it when the handler leaves,
            // including after a cancel.
            using (SelectSortingOptionsDlg wnd = new SelectSortingOptionsDlg(this.Title,
                order == SORT_ORDER.ASC ? SelectSortingOptionsDlg.SORT_ORDER.ASC : SelectSortingOptionsDlg.SORT_ORDER.DESC,
                field == SORT_FIELD.FILENAME ? SelectSortingOptionsDlg.SORT_FIELD.FILENAME : SelectSortingOptionsDlg.SORT_FIELD.DATETIME))
            {
                // Setting Owner ties the modal dialog to this report window.
                wnd.Owner = this;
                // ShowDialog returns a nullable bool. The block runs only when it is true, meaning
                // the dialog was confirmed.
                if ((bool)wnd.ShowDialog())
                {
                    // Defaults to ascending when neither order radio button is checked. The
                    // if/else that follows then overwrites it.
                    SORT_ORDER newOrder = SORT_ORDER.ASC;
                    if ((bool)wnd.rbAsc.IsChecked)
                        newOrder = SORT_ORDER.ASC;
                    else if ((bool)wnd.rbDesc.IsChecked)
                        newOrder = SORT_ORDER.DESC;

                    // Defaults to date/time when neither field radio button is checked.
                    SORT_FIELD newField = SORT_FIELD.DATETIME;
                    if ((bool)wnd.rbFileName.IsChecked)
                        newField = SORT_FIELD.FILENAME;
                    else if ((bool)wnd.rbDateTime.IsChecked)
                        newField = SORT_FIELD.DATETIME;

                    // An unchanged choice skips re-sorting entirely, so the current order and
                    // selection stay as they are.
                    if (order != newOrder || field != newField)
                    {
                        // The selected file name is captured before sorting, so the same file can
                        // be found and selected again afterwards. With nothing selected it stays
                        // empty and no reselection is tried.
                        string selectedFileName = string.Empty;
                        if (_Last_UC_FileWavEntry != null)
                            selectedFileName = _Last_UC_FileWavEntry.FileOfWav_FileName;

                        SortFileEntries(newOrder, newField);

                        if (!string.IsNullOrEmpty(selectedFileName))
                        {
                            // Looks the file up by dictionary key. string.Equals is ordinal and
                            // case-sensitive, and the loop stops at the first match.
                            foreach (KeyValuePair<string, FileWavEntry> pair in _DictOfUcFileWavEntry)
                            {
                                // Entries flagged IsNew are never reselected, even when their key
                                // matches.
                                if (!pair.Value.IsNew)
                                {
                                    if (pair.Key.Equals(selectedFileName))
                                    {
                                        pair.Value.Select();
                                        break;
                                    }
                                }
                            }
                        }
                    }

                }
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Shows the splitter and right column when at least one of the five groups is in the
        /// panel, and collapses both when none is. Each branch changes widths only on a real
        /// transition, so a width the user dragged is kept while the column stays open. Example:
        /// the splitter width is 0 and the notice has just been added, so the splitter becomes 5,
        /// the right column 300 and its minimum 124.
        /// </summary>
        private void CheckVisibilityOfGridMiddleInnerSpitter()
        {
            if (stackPanelScrollViewerSelectableData.Children.Contains(gbLogo) ||
                stackPanelScrollViewerSelectableData.Children.Contains(gbAddressOfSender) ||
                stackPanelScrollViewerSelectableData.Children.Contains(gbCustomers) ||
                stackPanelScrollViewerSelectableData.Children.Contains(gbNotice) ||
                stackPanelScrollViewerSelectableData.Children.Contains(gbSignatureLocationDate))
            {
                // A width below 1 means the column is collapsed. Only then are the default sizes
                // restored.
                if (colDefGridMiddleInnerSplitter.Width.Value < 1)
                {
                    // GridLength with a single number is a fixed pixel width.
                    colDefGridMiddleInnerSplitter.Width = new GridLength(5);
                    colDefGridMiddleInnerRight.Width = new GridLength(300);
                    colDefGridMiddleInnerRight.MinWidth = 124;
                }
            }
            else
            {
                // Collapses only when the splitter is still open, so repeated calls with an empty
                // panel do nothing.
                if (colDefGridMiddleInnerSplitter.Width.Value > 0)
                {
                    colDefGridMiddleInnerSplitter.Width = new GridLength(0);
                    colDefGridMiddleInnerRight.Width = new GridLength(0);
                    // MinWidth is reset as well, because in WPF MinWidth takes precedence over
                    // Width and would otherwise keep the column visible.
                    colDefGridMiddleInnerRight.MinWidth = 0;
                }
            }
        }

        #region Menu-Item "Selectable Data"

        /// <summary>
        /// Shows all five groups, writing true to each INI key and inserting each missing group at
        /// its fixed index 0 to 4. The groups are handled in panel order, so each earlier group is
        /// already at its index before the next one goes in. Example: only the signature is shown,
        /// so logo, sender address, customers and notice are inserted at 0 to 3 and the signature
        /// ends up at 4.
        /// </summary>
        private void menuViewSelectableDataAll_Click(object sender, RoutedEventArgs e)
        {
            IniFile.WriteToIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.GUI, "ShowSelectedLogo", true.ToString());
            if (!stackPanelScrollViewerSelectableData.Children.Contains(gbLogo))
            {
                stackPanelScrollViewerSelectableData.Children.Insert(0, gbLogo);
            }

            IniFile.WriteToIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.GUI, "ShowSelectedAddressOfSender", true.ToString());
            if (!stackPanelScrollViewerSelectableData.Children.Contains(gbAddressOfSender))
            {
                stackPanelScrollViewerSelectableData.Children.Insert(1, gbAddressOfSender);
            }

            IniFile.WriteToIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.GUI, "ShowSelectedCustomers", true.ToString());
            if (!stackPanelScrollViewerSelectableData.Children.Contains(gbCustomers))
            {
                stackPanelScrollViewerSelectableData.Children.Insert(2, gbCustomers);
            }

            IniFile.WriteToIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.GUI, "ShowSelectedComment", true.ToString());
            if (!stackPanelScrollViewerSelectableData.Children.Contains(gbNotice))
            {
                stackPanelScrollViewerSelectableData.Children.Insert(3, gbNotice);
            }

            IniFile.WriteToIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.GUI, "ShowSelectedSignatureLocationDate", true.ToString());
            if (!stackPanelScrollViewerSelectableData.Children.Contains(gbSignatureLocationDate))
            {
                stackPanelScrollViewerSelectableData.Children.Insert(4, gbSignatureLocationDate);
            }

            // Sets the widths directly instead of calling CheckVisibilityOfGridMiddleInnerSpitter,
            // so a column the user had resized is reset to 300 as well.
            colDefGridMiddleInnerSplitter.Width = new GridLength(5);
            colDefGridMiddleInnerRight.Width = new GridLength(300);
            colDefGridMiddleInnerRight.MinWidth = 124;
        }

        /// <summary>
        /// Hides all five groups, writes false to each INI key and removes each group only if it is
        /// present.
        /// </summary>
        private void menuViewSelectableDataNone_Click(object sender, RoutedEventArgs e)
        {
            IniFile.WriteToIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.GUI, "ShowSelectedLogo", false.ToString());
            if (stackPanelScrollViewerSelectableData.Children.Contains(gbLogo))
            {
                stackPanelScrollViewerSelectableData.Children.Remove(gbLogo);
            }

            IniFile.WriteToIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.GUI, "ShowSelectedAddressOfSender", false.ToString());
            if (stackPanelScrollViewerSelectableData.Children.Contains(gbAddressOfSender))
            {
                stackPanelScrollViewerSelectableData.Children.Remove(gbAddressOfSender);
            }

            IniFile.WriteToIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.GUI, "ShowSelectedCustomers", false.ToString());
            if (stackPanelScrollViewerSelectableData.Children.Contains(gbCustomers))
            {
                stackPanelScrollViewerSelectableData.Children.Remove(gbCustomers);
            }

            IniFile.WriteToIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.GUI, "ShowSelectedComment", false.ToString());
            if (stackPanelScrollViewerSelectableData.Children.Contains(gbNotice))
            {
                stackPanelScrollViewerSelectableData.Children.Remove(gbNotice);
            }

            IniFile.WriteToIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.GUI, "ShowSelectedSignatureLocationDate", false.ToString());
            if (stackPanelScrollViewerSelectableData.Children.Contains(gbSignatureLocationDate))
            {
                stackPanelScrollViewerSelectableData.Children.Remove(gbSignatureLocationDate);
            }

            // Collapses the splitter and right column at once, including MinWidth, which would
            // otherwise keep the column from reaching zero.
            colDefGridMiddleInnerSplitter.Width = new GridLength(0);
            colDefGridMiddleInnerRight.Width = new GridLength(0);
            colDefGridMiddleInnerRight.MinWidth = 0;
        }

        #endregion

        #region Menü "Mapprovider"

        /// <summary>
        /// Syncs the two provider check marks with the cached map provider value each time the
        /// submenu opens. Both marks are cleared first. Comparisons ignore case because the third
        /// argument of string.Compare is true. A stored Bing value is shown as Google. A value
        /// matching neither, such as Here, leaves both items unchecked and the status bar
        /// unchanged.
        /// </summary>
        private void menuViewMapProvider_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            menuViewMapProviderGoogle.IsChecked = false;
            menuViewMapProviderOpenStreetMap.IsChecked = false;

            if (string.Compare(App.IniFileValues.MapProvider.Value
                            , IniFile.MAP_PROVIDER.GOOGLE, true) == 0 ||
                string.Compare(App.IniFileValues.MapProvider.Value
                            , IniFile.MAP_PROVIDER.BING, true) == 0)
            {
                menuViewMapProviderGoogle.IsChecked = true;
                // This writes the raw provider constant to the status bar.
                // SetMapProviderInStatusBar writes the localized resource text instead.
                statusBarItemTextBlockMapProvider.Text = IniFile.MAP_PROVIDER.GOOGLE;
            }

            if (string.Compare(App.IniFileValues.MapProvider.Value
                            , IniFile.MAP_PROVIDER.OPENSTREETMAP, true) == 0)
            {
                menuViewMapProviderOpenStreetMap.IsChecked = true;
                statusBarItemTextBlockMapProvider.Text = IniFile.MAP_PROVIDER.OPENSTREETMAP;
            }
        }

        /// <summary>
        /// Selects Google. The INI entry is written first, then the cached
        /// App.IniFileValues.MapProvider is replaced by a new IniFileString for the same file,
        /// section and "Provider" key. The status bar is then set from that object's Value rather
        /// than from the constant.
        /// </summary>
        private void menuViewMapProviderGoogle_Click(object sender, RoutedEventArgs e)
        {
            IniFile.WriteToIni(App.IniFileValues.IniFile_User
                                , IniFile.INI_SECTION.MAPS
                                , "Provider", IniFile.MAP_PROVIDER.GOOGLE);
            App.IniFileValues.MapProvider = new IniFile.IniFileString(App.IniFileValues.IniFile_User
                                                                    , IniFile.INI_SECTION.MAPS
                                                                    , "Provider", IniFile.MAP_PROVIDER.GOOGLE);
            SetMapProviderInStatusBar(App.IniFileValues.MapProvider.Value);
        }

        /// <summary>
        /// Same steps as the Google handler, with the OpenStreetMap constant.
        /// </summary>
        private void menuViewMapProviderOpenStreetMap_Click(object sender, RoutedEventArgs e)
        {
            IniFile.WriteToIni(App.IniFileValues.IniFile_User
                                , IniFile.INI_SECTION.MAPS
                                , "Provider", IniFile.MAP_PROVIDER.OPENSTREETMAP);
            App.IniFileValues.MapProvider = new IniFile.IniFileString(App.IniFileValues.IniFile_User
                                                                    , IniFile.INI_SECTION.MAPS
                                                                    , "Provider", IniFile.MAP_PROVIDER.OPENSTREETMAP);
            SetMapProviderInStatusBar(App.IniFileValues.MapProvider.Value);
        }

        /// <summary>
        /// Puts the localized provider name from the application resources into the status bar.
        /// Matching ignores case. A value other than Google, Here or OpenStreetMap, for example
        /// Bing, leaves the text as it was. FindResource throws when a key is missing from the
        /// resources.
        /// </summary>
        private void SetMapProviderInStatusBar(string value)
        {
            if (string.Compare(value, IniFile.MAP_PROVIDER.GOOGLE, true) == 0)
            {
                statusBarItemTextBlockMapProvider.Text = (string)Application.Current.FindResource("ReportTemplate_statusBarItemTextBlockMapProvider_Text_Google");
            }
            else if (string.Compare(value, IniFile.MAP_PROVIDER.HERE, true) == 0)
            {
                statusBarItemTextBlockMapProvider.Text = (string)Application.Current.FindResource("ReportTemplate_statusBarItemTextBlockMapProvider_Text_Here");
            }
            else if (string.Compare(value, IniFile.MAP_PROVIDER.OPENSTREETMAP, true) == 0)
            {
                statusBarItemTextBlockMapProvider.Text = (string)Application.Current.FindResource("ReportTemplate_statusBarItemTextBlockMapProvider_Text_OpenStreetMap");
            }
        }

        #endregion

        #region Menü "Language"

        /// <summary>
        /// Marks the stored interface language in the language submenu each time it opens. All 19
        /// items are cleared first, so exactly one item ends up checked. The stored code is
        /// compared, ignoring case, against two-letter codes, and the first match checks its item
        /// and returns. An empty value or any other value checks Automatic. Example: "DE" checks
        /// German, while "en-US" matches none of the codes and checks Automatic.
        /// </summary>
        private void menuViewLanguages_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            menuViewLanguagesAutomatic.IsChecked = false;
            menuViewLanguagesChinese.IsChecked = false;
            menuViewLanguagesCroatian.IsChecked = false;
            menuViewLanguagesCzech.IsChecked = false;
            menuViewLanguagesDutch.IsChecked = false;
            menuViewLanguagesEnglish.IsChecked = false;
            menuViewLanguagesFrench.IsChecked = false;
            menuViewLanguagesGerman.IsChecked = false;
            menuViewLanguagesHungarian.IsChecked = false;
            menuViewLanguagesItalian.IsChecked = false;
            menuViewLanguagesJapanese.IsChecked = false;
            menuViewLanguagesKorean.IsChecked = false;
            menuViewLanguagesPolish.IsChecked = false;
            menuViewLanguagesPortuguese.IsChecked = false;
            menuViewLanguagesRussian.IsChecked = false;
            menuViewLanguagesSlovene.IsChecked = false;
            menuViewLanguagesSerbian.IsChecked = false;
            menuViewLanguagesSpanish.IsChecked = false;
            menuViewLanguagesTurkish.IsChecked = false;

            // An absent key reads as the empty default, which leads to the Automatic branch.
            string language = IniFile.ReadFromIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.GUI, "Language", string.Empty);
            if (!string.IsNullOrEmpty(language))
            {
                //https://msdn.microsoft.com/de-de/library/ms533052(v=vs.85).aspx
                if (string.Compare(language, "cs", true) == 0)
                {
                    menuViewLanguagesCzech.IsChecked = true;
                    return;
                }
                else if (string.Compare(language, "de", true) == 0)
                {
                    menuViewLanguagesGerman.IsChecked = true;
                    return;
                }
                else if (string.Compare(language, "en", true) == 0)
                {
                    menuViewLanguagesEnglish.IsChecked = true;
                    return;
                }
                else if (string.Compare(language, "es", true) == 0)
                {
                    menuViewLanguagesSpanish.IsChecked = true;
                    return;
                }
                else if (string.Compare(language, "fr", true) == 0)
                {
                    menuViewLanguagesFrench.IsChecked = true;
                    return;
                }
                else if (string.Compare(language, "hr", true) == 0)
                {
                    menuViewLanguagesCroatian.IsChecked = true;
                    return;
                }
                else if (string.Compare(language, "hu", true) == 0)
                {
                    menuViewLanguagesHungarian.IsChecked = true;
                    return;
                }
                else if (string.Compare(language, "it", true) == 0)
                {
                    menuViewLanguagesItalian.IsChecked = true;
                    return;
                }
                else if (string.Compare(language, "ja", true) == 0)
                {
                    menuViewLanguagesJapanese.IsChecked = true;
                    return;
                }
                else if (string.Compare(language, "ko", true) == 0)
                {
                    menuViewLanguagesKorean.IsChecked = true;
                    return;
                }
                else if (string.Compare(language, "nl", true) == 0)
                {
                    menuViewLanguagesDutch.IsChecked = true;
                    return;
                }
                else if (string.Compare(language, "pl", true) == 0)
                {
                    menuViewLanguagesPolish.IsChecked = true;
                    return;
                }
                else if (string.Compare(language, "pt", true) == 0)
                {
                    menuViewLanguagesPortuguese.IsChecked = true;
                    return;
                }
                else if (string.Compare(language, "ru", true) == 0)
                {
                    menuViewLanguagesRussian.IsChecked = true;
                    return;
                }
                else if (string.Compare(language, "sl", true) == 0)
                {
                    menuViewLanguagesSlovene.IsChecked = true;
                    return;
                }
                else if (string.Compare(language, "sr", true) == 0)
                {
                    menuViewLanguagesSerbian.IsChecked = true;
                    return;
                }
                else if (string.Compare(language, "tr", true) == 0)
                {
                    menuViewLanguagesTurkish.IsChecked = true;
                    return;
                }
                else if (string.Compare(language, "zh", true) == 0)
                {
                    menuViewLanguagesChinese.IsChecked = true;
                    return;
                }
                else
                {
                    menuViewLanguagesAutomatic.IsChecked = true;
                    return;
                }
            }
            else
            {
                menuViewLanguagesAutomatic.IsChecked = true;
                return;
            }
        }

        /// <summary>
        /// Resets the stored language to automatic by writing an empty "Language" value. This
        /// happens only when a value is stored and it is not "auto" (case ignored), because an
        /// empty value already means automatic. It then shows a hint from the resources whose key
        /// matches the current thread's UI culture.
        /// </summary>
        private void menuViewLanguagesAutomatic_Click(object sender, RoutedEventArgs e)
        {
            string language = IniFile.ReadFromIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.GUI, "Language", string.Empty);
            if (!string.IsNullOrEmpty(language))
            {
                // "auto" is accepted alongside an empty value as meaning automatic, so no write or
                // message happens for it.
                if (string.Compare(language, "auto", true) != 0)
                {
                    // The empty string written here is the value the submenu handler reads as
                    // Automatic.
                    IniFile.WriteToIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.GUI, "Language", string.Empty);

                    // The hint is chosen by the running UI culture, not by the language being
                    // removed. Example: the stored value is "fr" and the UI culture is English, so
                    // the key is cleared and the "_en" hint is shown. If the culture's two-letter
                    // name matches none of the codes in this chain, the setting is still cleared
                    // but no message appears.
                    if (string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "cs", true) == 0)
                    {
                        MessageBox.Show(this, (string)Application.Current.FindResource("MessageBox_Text_Hint_ReportTemplate_LanguageChange_cs"), this.Title, MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else if (string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "de", true) == 0)
                    {
                        MessageBox.Show(this, (string)Application.Current.FindResource("MessageBox_Text_Hint_ReportTemplate_LanguageChange_de"), this.Title, MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else if (string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "en", true) == 0)
                    {
                        MessageBox.Show(this, (string)Application.Current.FindResource("MessageBox_Text_Hint_ReportTemplate_LanguageChange_en"), this.Title, MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else if (string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "es", true) == 0)
                    {
                        MessageBox.Show(this, (string)Application.Current.FindResource("MessageBox_Text_Hint_ReportTemplate_LanguageChange_es"), this.Title, MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else if (string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "fr", true) == 0)
                    {
                        MessageBox.Show(this, (string)Application.Current.FindResource("MessageBox_Text_Hint_ReportTemplate_LanguageChange_fr"), this.Title, MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else if (string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "hr", true) == 0)
                    {
                        MessageBox.Show(this, (string)Application.Current.FindResource("MessageBox_Text_Hint_ReportTemplate_LanguageChange_hr"), this.Title, MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else if (string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "hu", true) == 0)
                    {
                        MessageBox.Show(this, (string)Application.Current.FindResource("MessageBox_Text_Hint_ReportTemplate_LanguageChange_hu"), this.Title, MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else if (string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "it", true) == 0)
                    {
                        MessageBox.Show(this, (string)Application.Current.FindResource("MessageBox_Text_Hint_ReportTemplate_LanguageChange_it"), this.Title, MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else if (string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "ja", true) == 0)
                    {
                        MessageBox.Show(this, (string)Application.Current.FindResource("MessageBox_Text_Hint_ReportTemplate_LanguageChange_ja"), this.Title, MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else if (string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "ko", true) == 0)
                    {
                        MessageBox.Show(this, (string)Application.Current.FindResource("MessageBox_Text_Hint_ReportTemplate_LanguageChange_ko"), this.Title, MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else if (string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "nl", true) == 0)
                    {
                        MessageBox.Show(this, (string)Application.Current.FindResource("MessageBox_Text_Hint_ReportTemplate_LanguageChange_nl"), this.Title, MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else if (string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "pl", true) == 0)
                    {
                        MessageBox.Show(this, (string)Application.Current.FindResource("MessageBox_Text_Hint_ReportTemplate_LanguageChange_pl"), this.Title, MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else if (string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "pt", true) == 0)
                    {
                        MessageBox.Show(this, (string)Application.Current.FindResource("MessageBox_Text_Hint_ReportTemplate_LanguageChange_pt"), this.Title, MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else if (string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "ru", true) == 0)
                    {
                        MessageBox.Show(this, (string)Application.Current.FindResource("MessageBox_Text_Hint_ReportTemplate_LanguageChange_ru"), this.Title, MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else if (string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "sl", true) == 0)
                    {
                        MessageBox.Show(this, (string)Application.Current.FindResource("MessageBox_Text_Hint_ReportTemplate_LanguageChange_sl"), this.Title, MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else if (string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "sr", true) == 0)
                    {
                        MessageBox.Show(this, (string)Application.Current.FindResource("MessageBox_Text_Hint_ReportTemplate_LanguageChange_sr"), this.Title, MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else if (string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "tr", true) == 0)
                    {
                        MessageBox.Show(this, (string)Application.Current.FindResource("MessageBox_Text_Hint_ReportTemplate_LanguageChange_tr"), this.Title, MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else if (string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "zh", true) == 0)
                    {
                        MessageBox.Show(this, (string)Application.Current.FindResource("MessageBox_Text_Hint_ReportTemplate_LanguageChange_zh"), this.Title, MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
            }
        }

        #endregion

	}
	#endregion



}
