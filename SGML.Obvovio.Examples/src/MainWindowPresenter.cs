namespace SGML.Obvovio.Examples
{
    using System;
    using System.IO;

    using Engine.Dtd.Schema;
    using Engine.Sgml;

    /// <summary>
    /// Runs the engine for the main window: loads the examples, the schema and the validator options,
    /// and parses the markup the window sends.
    /// </summary>
    public class MainWindowPresenter
    {
        /// <summary>
        /// The view
        /// </summary>
        private readonly MainWindow view;

        /// <summary>
        /// The document every run loads into; its validator behavior holds the checkbox options.
        /// </summary>
        private readonly SgmlDocument document;

        /// <summary>
        /// The schema of the following runs: the built-in HTML schema until a DTD is selected.
        /// </summary>
        private DtdSchema schema;

        /// <summary>
        /// Initializes a new instance of the <see cref="MainWindowPresenter"/> class.
        /// </summary>
        /// <param name="view">The view.</param>
        public MainWindowPresenter(MainWindow view)
        {
            this.view = view;
            this.document = new SgmlDocument();
            this.schema = this.document.Schema;
        }

        /// <summary>
        /// Shows the example files copied to the Examples folder beside the application, in name order.
        /// </summary>
        public void OnViewReady()
        {
            var files = Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Examples"));
            Array.Sort(files, StringComparer.Ordinal);
            this.view.ShowExamples(files);
        }

        /// <summary>
        /// Changes the validator behavior option that the checkbox name names.
        /// </summary>
        /// <param name="name">The name of the option.</param>
        /// <param name="value">The new value.</param>
        public void ChangeValidatorBehavior(string name, bool value)
        {
            switch (name)
            {
                case "DtdDisabled":
                    this.document.ValidatorBehavior.DtdDisabled = value;
                    break;
                case "CaseSensitiveTags":
                    this.document.ValidatorBehavior.CaseSensitiveTags = value;
                    break;
                case "RemoveIllegalElements":
                    this.document.ValidatorBehavior.RemoveIllegalElements = value;
                    break;
                default:
                    throw new ArgumentException(string.Format("Unknown validator behavior '{0}'.", name), "name");
            }
        }

        /// <summary>
        /// Parses the markup with the current schema and options.
        /// </summary>
        /// <param name="text">The markup.</param>
        /// <returns>The text of the repaired document.</returns>
        public string TestMarkup(string text)
        {
            using (var reader = new StringReader(text))
            {
                this.document.Load(reader, this.schema);
            }

            return this.document.ToString();
        }

        /// <summary>
        /// Loads the DTD that the following runs use.
        /// </summary>
        /// <param name="path">The path of the DTD file.</param>
        /// <param name="rootName">The name of the root element.</param>
        public void LoadDtdSchema(string path, string rootName)
        {
            this.schema = DtdSchema.Load(new Uri(path), rootName);
        }
    }
}
