/*
 * Maps validation rules to elements by two keys: the rule's SName, and the DTD name found for that
 * name's local part in the current name collection. The indexer tries the element's SName first,
 * then its DName, then falls back to the rule stored under SName.Empty. If no rule is stored under
 * SName.Empty, that final dictionary lookup throws KeyNotFoundException. Initialize rebuilds the
 * set for a schema with a default rule, a root-element rule and, when the schema declares 'table',
 * a table rule.
 */
namespace Engine.Sgml.Validation.Rules
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Diagnostics;

	using Engine.Dtd.Schema;
	using Engine.Sgml.Configuration;

    [DebuggerNonUserCode]
    internal sealed class ValidationRuleCollection : ICollection<IValidationRule>
    {
        public ValidationRuleCollection(DNameCollection nameCollection)
        {
            Guard.ArgumentNotNull(nameCollection, "nameCollection");

            this.nameCollection = nameCollection;

            // Both maps start at capacity three, which matches the most rules Initialize adds.
            this.rules = new Dictionary<SName, IValidationRule>(3);
            this.names = new Dictionary<DName, IValidationRule>(3);
        }

        /// <summary>
        /// The schema's name collection replaces the constructor's one before the rules are added,
        /// so their DName keys resolve against the new schema.
        /// </summary>
        internal void Initialize(DtdSchema schema, ValidatorBehavior behavior)
        {
            Debug.Assert(schema != null);
            Debug.Assert(behavior != null);

            // Определяем коллекцию имен DTD-схемы.
            this.nameCollection = schema.Names;

            // Очищаем коллекцию.
            this.Clear();

            // Добавляем правило по умолчанию.
            this.Add(new DefaultRule(behavior));

            // Добавлям правило для корневого элемента.
            this.Add(new RootRule(SName.Get(schema.Name), behavior));

            // Если есть элемент TABLE, то добавляем для него правило.
            var table = this.nameCollection["table", false];
            if (table != null)
                this.Add(new TableRule(SName.Get(table), behavior));
        }

        public void Add(IValidationRule item)
        {
            Guard.ArgumentNotNull(item, "item");

            // A later rule with the same SName overwrites the earlier one in this map, but an
            // existing DName entry is kept.
            this.rules[item.Name] = item;

            // Для безымяного элемента не стоит кешировать DName.
            if (item.Name == SName.Empty) return;

            // A rule whose local name is not found in the name collection can be reached only
            // through its SName.
            var name = this.nameCollection[item.Name.LocalName, false];
            if (name != null && this.names.ContainsKey(name) == false)
                this.names.Add(name, item);
        }

        internal static IValidationRule EmptyRule = new EmptyRule();

        public IValidationRule this[SElement element]
        {
            get
            {
                Debug.Assert(element != null, "Could not get the rule for null.");

                IValidationRule rule;
                // Because the SName is checked first, an exact name match wins over a DName match.
                if (element.Name != null && this.rules.TryGetValue(element.Name, out rule))
                    return rule;
                else if (element.DName != null && this.names.TryGetValue(element.DName, out rule))
                    return rule;
                else return this.rules[SName.Empty];
            }
        }

        public void Clear()
        {
            this.names.Clear();
            this.rules.Clear();
        }

        public bool Contains(IValidationRule item)
        {
            if (item == null) return false;
            // Matches by name only, so a different rule object with the same SName counts as
            // present.
            return this.rules.ContainsKey(item.Name);
        }

        public void CopyTo(IValidationRule[] array, int arrayIndex)
        {
            throw new NotSupportedException();
        }

        public int Count
        {
            get { return this.rules.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(IValidationRule item)
        {
            if (item == null) return false;
            return this.Remove(item.Name);
        }

        /// <summary>
        /// The DName entry for the name's local part is dropped first, and the result reports only
        /// whether the SName entry existed.
        /// </summary>
        public bool Remove(SName name)
        {
            if (name == null) return false;
            var dName = this.nameCollection[name.LocalName, false];
            if (dName != null) this.names.Remove(dName);

            return this.rules.Remove(name);
        }

        public IEnumerator<IValidationRule> GetEnumerator()
        {
            return this.rules.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        private Dictionary<SName, IValidationRule> rules;
        private Dictionary<DName, IValidationRule> names;
        private DNameCollection nameCollection;
    }
}
