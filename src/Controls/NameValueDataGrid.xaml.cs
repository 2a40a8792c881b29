/*
 * Code-behind for a data grid that edits a list of NameValueData pairs, built the same way as the
 * attachment grid. The public list becomes the grid's ItemsSource at construction, so list changes
 * show in the grid without further work. Reset empties it item by item, the Delete command removes
 * the row of the first selected cell, and the text-box button opens the expression builder of the
 * parent pane, which must be assigned first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using AutoMate.Plugins.Email.Data;
using System.Collections.ObjectModel;
using AutoMate.Resources.Plugins;
using AutoMate.Plugins.UI.WPF;
using AutoMate.Plugins.UI.WPF.Controls;
namespace AutoMate.Plugins.Email.UI.Controls
{
    /// <summary>
    /// Interaction logic for NameValueDataGrid.xaml
    /// </summary>
    public partial class NameValueDataGrid : UserControl
    {
        public ObservableCollection<NameValueData> NameValueList = new ObservableCollection<NameValueData>();

        /// <summary>
        /// RemoveAt(0) repeated once per original item raises a separate Remove notification for
        /// each entry instead of one Reset.
        /// </summary>
        public void Reset()
        {
            if (this.NameValueList.Count > 0)
            {
                int count = this.NameValueList.Count;
                for (int i = 0; i < count; i++)
                {
                    NameValueList.RemoveAt(0);
                }
            }
        }
        public NameValueDataGrid()
        {
            this.InitializeComponent();
            this.dataGrid.ItemsSource = this.NameValueList;
        }

        private void OnDeleteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (0 != this.dataGrid.SelectedCells.Count)
            {
                DataGridCellInfo selInfo = this.dataGrid.SelectedCells[0];
                // Removes only the row owning the first selected cell, even when several cells are
                // selected.
                this.NameValueList.Remove(selInfo.Item as NameValueData);
            }
        }

        private ActivityPropertyPane _ParentPropertyPane;

        public ActivityPropertyPane ParentPropertyPane
        {
            get { return _ParentPropertyPane; }
            set { _ParentPropertyPane = value; }
        }

        private void TextBox_ButtonClick(object sender, RoutedEventArgs e)
        {
            // ParentPropertyPane has to be set by the host before this runs, or this line throws.
            ParentPropertyPane.LaunchExpressionBuilder(sender);
        }
    }
}
