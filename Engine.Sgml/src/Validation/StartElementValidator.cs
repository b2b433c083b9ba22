namespace Engine.Sgml.Validation
{
	using Rules;

    using System.Diagnostics;

    /// <summary>
    /// Handles a freshly pushed start tag: it either drops it, marks it EMPTY, or lifts it to the
    /// nearest ancestor whose end tag may be omitted and that accepts it. It returns the node that
    /// becomes current.
    /// </summary>
    internal sealed class StartElementValidator : IElementValidator
    {
        private ValidationRuleCollection validationRules;
        private TraceSource traceSource;

        public StartElementValidator(ValidationRuleCollection rules, TraceSource traceSource)
        {
            Guard.ArgumentNotNull(rules, "rules");
            Guard.ArgumentNotNull(traceSource, "traceSource");

            this.validationRules = rules;
            this.traceSource = traceSource;
        }

        public SElement Validate(SElement element, SElement node)
        {
            Debug.Assert(element.Parent == node); // Узел становится родителем элемента.

            var elementRule = this.validationRules[element];
            if (elementRule.Ignore(element, node))
            {
                // Игнорируем и удаляем элемент.
                this.traceSource.TraceIgnoreElement(element, node);
                // Assumes the ignored element is the last one pushed onto node.
                node.Nodes.Pop();

                return node;
            }

            if (elementRule.IsEmpty(element))
            {
                // Такие определения содержимого как EMPTY отражаются на способе обкладки элемента.
                element.IsEmpty = true;

                // Таким образом, для элементов EMPTY не подбирается родитель, даже если она может содержать элемент.
                return node;
            }

            var nodeRule = this.validationRules[node];
            var nodeAllowsContent = nodeRule.CanContain(element, node);

            // Следующее за тегом начала элемента содержимое обнаруживает ситуацию для реальной валидации.
            if (nodeAllowsContent == false)
            {
                // Проверяем, средствами DTD-схемы, следующую ситуцию.
                if (node.EndTagOptional() && validationRules[node].CanClose(node, element))
                {
                    // Текущий тег может быть закрыт (что не было показано в модели прямого родителя).
                    var ancestor = node.Parent;         // Будем пытать родительские узлы на подходящесть.

                    // Перемещаем элемент в ранг родителя.
                    element.MoveToAncestor(ancestor);
                    // The element is already under ancestor when this tests it. The loop stops at
                    // the first ancestor that accepts it, or at one whose end tag is required or
                    // whose rule does not let the element close it (the root); there the element
                    // stays even if it is invalid.
                    while (validationRules[ancestor].CanContain(element, ancestor) == false
                        && ancestor.EndTagOptional() && validationRules[ancestor].CanClose(ancestor, element))
                    {
                        // Пока элемент не может позиционироваться в предке
                        // и тег конца предка может быть опущен, будем двигаться дальше.
                        element.MoveToAncestor(ancestor.Parent);

                        // Переходим к следующему предку.
                        ancestor = ancestor.Parent;
                        if (ancestor == null || ancestor.NodeType == SgmlNodeType.Document)
                            break;
                    }
                }
            }

            // В противном случае, элемент на тот же узле что и его содержащий.
            if (element.IsEmpty == false) node = element;

            return node;
        }
    }
}
