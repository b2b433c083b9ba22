using System;
using Engine.Sgml.Validation.Rules;

namespace Engine.Sgml.Configuration
{
    /// <summary>
    /// Holds the settings that steer parsing and validation of a document. A change takes effect
    /// at the next load and is announced through the Changed event.
    /// </summary>
    public class ValidatorBehavior
    {
        private bool dtdDisabled;
        private bool preserveWhitespace;
        private bool removeIllegalElements;
        private bool caseSensitiveTags;
        private bool preserveDuplicateAttributes;
        private bool ignoreComments;

        /// <summary>
        /// Gets or sets a value indicating whether the document is read without its DTD: no repair,
        /// the tree stays as written and the first element is the root.
        /// </summary>
        public bool DtdDisabled
        {
            get { return dtdDisabled; }
            set { Change(ref dtdDisabled, value, "DtdDisabled"); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether whitespace is kept as written.
        /// </summary>
        public bool PreserveWhitespace
        {
            get { return preserveWhitespace; }
            set { Change(ref preserveWhitespace, value, "PreserveWhitespace"); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether elements the DTD does not declare are dropped.
        /// </summary>
        public bool RemoveIllegalElements
        {
            get { return removeIllegalElements; }
            set { Change(ref removeIllegalElements, value, "RemoveIllegalElements"); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether tag names are matched against the DTD with case.
        /// </summary>
        public bool CaseSensitiveTags
        {
            get { return caseSensitiveTags; }
            set { Change(ref caseSensitiveTags, value, "CaseSensitiveTags"); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a repeated attribute of an element is kept.
        /// </summary>
        public bool PreserveDuplicateAttributes
        {
            get { return preserveDuplicateAttributes; }
            set { Change(ref preserveDuplicateAttributes, value, "PreserveDuplicateAttributes"); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether comments are left out of the tree.
        /// </summary>
        public bool IgnoreComments
        {
            get { return ignoreComments; }
            set { Change(ref ignoreComments, value, "IgnoreComments"); }
        }

        /// <summary>
        /// Gets the validation rules of the document validator that uses this behaviour.
        /// </summary>
        internal ValidationRuleCollection Rules { get; set; }

        /// <summary>
        /// Occurs when a behaviour changes its value.
        /// </summary>
        internal event EventHandler<BehaviorChangedEventArgs> Changed;

        /// <summary>
        /// Stores a new value and raises Changed when it differs from the old one.
        /// </summary>
        private void Change(ref bool field, bool value, string name)
        {
            if (field == value) return;
            field = value;
            EventHandler<BehaviorChangedEventArgs> handler = Changed;
            if (handler != null)
                handler(this, new BehaviorChangedEventArgs(name));
        }
    }
}
