namespace SGML.Obvovio.Examples.Views
{
    /// <summary>
    /// Interaction logic for XmlView.xaml
    /// </summary>
    public partial class XmlView
    {
        /// <summary>
        /// Results arrive only through DataContext, which MainWindow replaces on each run.
        /// </summary>
        public XmlView()
        {
            this.InitializeComponent();
        }
    }
}
