/*
 * Code-behind for a data grid that edits a list of AttachFile entries. The public collection is
 * bound as the grid's ItemsSource in the constructor, so adding or removing entries updates the
 * grid directly. The Delete command removes the row under the first selected cell.
 * ParentPropertyPane must be assigned by the host before a cell's text-box button is clicked,
 * because that click is forwarded to the pane's expression builder.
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
    /// Interaction logic for AttachmentDataGrid.xaml
    /// </summary>
    public partial class AttachmentDataGrid : UserControl
    {
        public ObservableCollection<AttachFile> AttachmentsCollection = new ObservableCollection<AttachFile>();

        /// <summary>
        /// Empties the list one item at a time from index 0, so the ObservableCollection raises a
        /// Remove notification per item rather than a single Reset.
        /// </summary>
        public void Reset()
        {
            if (this.AttachmentsCollection.Count > 0)
            {
                // The count is captured before the loop because each RemoveAt shrinks the
                // collection.
                int count = this.AttachmentsCollection.Count;
                for (int i = 0; i < count; i++)
                {
                    AttachmentsCollection.RemoveAt(0);
                }
            }
        }
        public AttachmentDataGrid()
        {
            this.InitializeComponent();
            this.dataGrid.ItemsSource = this.AttachmentsCollection;
        }

        private void OnDeleteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (0 != this.dataGrid.SelectedCells.Count)
            {
                DataGridCellInfo selInfo = this.dataGrid.SelectedCells[0];
                // Only the row of the first selected cell is removed; a cell whose item is not an
                // AttachFile gives null here.
                this.AttachmentsCollection.Remove(selInfo.Item as AttachFile);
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
            // Throws if ParentPropertyPane was never set.
            ParentPropertyPane.LaunchExpressionBuilder(sender);

        }
    }
}
