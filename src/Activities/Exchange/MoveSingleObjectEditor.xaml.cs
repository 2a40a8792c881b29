/*
 * Editor pane for the move-single-object activity, wired to that activity type through the
 * presentation attribute. The host's events drive it. On change it takes the binder as its
 * DataContext and loads the server control. On changing it saves the server control, then the
 * binder. On validating it checks the server settings, object id and destination folder in that
 * order. The Load button fills the folder drop-down from the server control.
 */
using AutoMate.Plugins.UI;
using AutoMate.Plugins.UI.WPF;
using AutoMate.Plugins.UI.WPF.Controls;
using System.Collections.ObjectModel;
using System.Windows;
using AutoMate.Plugins.Email.Activities.Exchange;
using AutoMate.Plugins.Email.Binders.Exchange;
using System.Windows.Controls;
using AutoMate.Resources.Plugins.Email;

namespace AutoMate.Plugins.Email.UI.Activities.Exchange
{
    /// <summary>
    /// Interaction logic for MoveSingleObjectEditor.xaml
    /// </summary>
    [ActivityPresentation(Presents = typeof(MoveSingleObjectActivity))]
    public partial class MoveSingleObjectEditor : ActivityPropertyPane
    {
        /// <summary>
        /// Set as the combo box's items source in the constructor, so Clear and Add below update
        /// the drop-down directly.
        /// </summary>
        public ObservableCollection<string> FolderCollection = new ObservableCollection<string>();

        public MoveSingleObjectEditor()
        {
            InitializeComponent();

            ActivityChanged += MoveSingleObjectEditor_ActivityChanged;
            ActivityChanging += MoveSingleObjectEditor_ActivityChanging;
            ActivityValidating += MoveSingleObjectEditor_ActivityValidating;

            cmbFolders.ItemsSource = FolderCollection;
        }

        public MoveSingleObjectBinder Binder
        {
            // The cast throws if the DataContext holds some other type.
            get { return (MoveSingleObjectBinder)DataContext; }
            set { DataContext = value; }
        }

        private void MoveSingleObjectEditor_ActivityValidating(object sender, ActivityValidateEventArgs args)
        {
            // Starts invalid so each early return reports failure; only reaching the end marks it
            // valid.
            args.IsValid = false;

            //Validate server controle elements
            if (!serverControl.Validate())
                return;

            /*** FOLDER SETTINGS ***/
            if (!Validate(txtObjectId, !string.IsNullOrEmpty(txtObjectId.Text), R.ErrorEmailMissingObjectId))
                return;

            // Checks the combo's Text, so a folder name is accepted even if the list was never
            // loaded.
            if (!Validate(cmbFolders, !string.IsNullOrEmpty(cmbFolders.Text), R.ErrorEmailMissingDestinationFolder))
                return;

            args.IsValid = true; //EVERYTHING IS VALID!
        }

        private void MoveSingleObjectEditor_ActivityChanging(object sender, ActivityChangingEventArgs args)
        {
            //Save all controls that have their own binder
            serverControl.Save();

            //Save this binder
            Binder.Save(args.Parameters, this);
        }

        private void MoveSingleObjectEditor_ActivityChanged(object sender, ActivityChangedEventArgs args)
        {
            // The as cast yields null if the host passes a different binder type.
            Binder = args.Binder as MoveSingleObjectBinder;

            // load the control for received activities
            serverControl.Load();

            // make sure expanders are expanded
            expConnection.IsExpanded = true;
            expObject.IsExpanded = true;
        }

        /// <summary>
        /// The list is cleared first, so repeated clicks replace the folders rather than append to
        /// them.
        /// </summary>
        private void btnLoad_Click(object sender, RoutedEventArgs e)
        {
            //Clear out the current folders
            FolderCollection.Clear();

            //Grab the folders from exchange
            foreach(var folder in serverControl.GetExchangeFolders())
            {
                FolderCollection.Add(folder);
            }
        }
    }
}
