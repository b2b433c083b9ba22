namespace SGML.Obvovio.Examples
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    using Microsoft.Win32;

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// The presenter
        /// </summary>
        private readonly MainWindowPresenter presenter;

        /// <summary>
        /// Initializes a new instance of the <see cref="MainWindow"/> class.
        /// </summary>
        public MainWindow()
        {
            // Must exist before InitializeComponent, which raises Initialized, and OnInitialized
            // calls the presenter.
            this.presenter = new MainWindowPresenter(this);
            this.InitializeComponent();
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.FrameworkElement.Initialized" /> event. This method is invoked whenever <see cref="P:System.Windows.FrameworkElement.IsInitialized" /> is set to true internally.
        /// </summary>
        /// <param name="e">The <see cref="T:System.Windows.RoutedEventArgs" /> that contains the event data.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            
            // Runs after the base handlers, so the view is fully loaded when the presenter is told
            // it is ready.
            this.presenter.OnViewReady();
        }

        /// <summary>
        /// Shows the examples.
        /// </summary>
        /// <param name="files">The files.</param>
        public void ShowExamples(string[] files)
        {
            // All files but the last become read-only numbered tabs; the last becomes the editable
            // "C" tab. Three files give #1, #2, C. An empty array makes Last() throw.
            for (var i = 0; i < files.Length - 1; i++)
            {
                var tab = new TabItem();
                tab.Header = string.Format("#{0}", (i + 1).ToString());

                var textBlock = new TextBlock();
                textBlock.FontFamily = new FontFamily("Courier New");
                // 13.333 device-independent units is 10 points (10 × 96 / 72).
                textBlock.FontSize = 13.333;
                // Read errors propagate to the caller.
                textBlock.Text = File.ReadAllText(files[i]);
                tab.Content = textBlock;

                this.tabExamples.Items.Add(tab);
            }

            var tabN = new TabItem();
            tabN.Header = "C";

            var textBox = new TextBox();
            textBox.FontFamily = new FontFamily("Courier New");
            textBox.FontSize = 13.333;
            textBox.TextWrapping = TextWrapping.Wrap;
            textBox.AcceptsReturn = true;
            textBox.Text = File.ReadAllText(files.Last());
            tabN.Content = textBox;

            this.tabExamples.Items.Add(tabN);
        }

        /// <summary>
        /// Handles the Checked event of the checkBoxDtdDisabled control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void checkBoxDtdDisabled_Checked(object sender, RoutedEventArgs e)
        {
            var typedSender = sender as CheckBox;
            // Shared by all three checkboxes for both states; Name says which option changed. The
            // boxes are two-state, so IsChecked has a value.
            this.presenter.ChangeValidatorBehavior(typedSender.Name, typedSender.IsChecked.Value);
            e.Handled = true;
        }

        /// <summary>
        /// Handles the Click event of the buttonRun control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void buttonRun_Click(object sender, RoutedEventArgs e)
        {
            var tab = this.tabExamples.SelectedItem as TabItem;
            // No selected tab means nothing runs.
            if (tab == null) return;
            
            var textBlock = tab.Content as TextBlock;
            // Only the editable tab holds a TextBox; every other tab holds a TextBlock.
            if (textBlock == null)
            {
                var textBox = tab.Content as TextBox;
                // Clearing first forces bindings to refresh even if the presenter returns the same
                // object.
                this.xmlViewRight.DataContext = null;
                this.xmlViewRight.DataContext = this.presenter.TestMarkup(textBox.Text);
            }
            else
            {
                this.xmlViewRight.DataContext = null;
                this.xmlViewRight.DataContext = this.presenter.TestMarkup(textBlock.Text);   
            }

            e.Handled = true;
        }

        /// <summary>
        /// Handles the Click event of the buttonSchemaSelect control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void buttonSelectSchema_Click(object sender, RoutedEventArgs e)
        {
            // The root name is needed before a schema can be loaded.
            if (string.IsNullOrWhiteSpace(this.textBoxRootName.Text))
            {
                this.labelErrorMessage.Visibility = Visibility.Visible;
                return;
            }
            else
            {
                this.labelErrorMessage.Visibility = Visibility.Hidden;
            }

            var openFileDialog = new OpenFileDialog();
            
            openFileDialog.Filter = "DTD files | *.dtd";

            // ShowDialog returns false or null on cancel, leaving the current schema untouched.
            if (openFileDialog.ShowDialog(this) == true)
            {
                this.textBoxSchemaPath.Text = openFileDialog.FileName;

                // The root name is read only here, so editing it later takes effect only after
                // reselecting a schema.
                this.presenter.LoadDtdSchema(openFileDialog.FileName, this.textBoxRootName.Text);
            }
        }
    }
}
