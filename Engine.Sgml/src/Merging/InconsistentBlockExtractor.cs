namespace Engine.Sgml.Merging
{
    using System;
    using System.Collections.Generic;

    using Matching;

    /// <summary>
    /// Splits the illegal elements of a match into runs that share an ancestor, so each run can be
    /// reported or moved as one block.
    /// </summary>
    internal sealed class InconsistentBlockExtractor
    {
        private CapturesIterator capturesIterator = new CapturesIterator();

        public IList<InconsistentBlock> Extract(IList<Capture> captures, Match match)
        {
            Guard.ArgumentNotNull(captures, "captures");
            Guard.ArgumentNotNull(match, "match");

            var blocks = new List<InconsistentBlock>();

            // Создаем блок с обнаруженным родителем.
            var block = new InconsistentBlock(match.Ancestor);

            // For a recurring model, only illegal elements captured directly are collected; nested
            // matches are not examined.
            if (match.Model.CanRecur())
            {
                for (int i = 0; i < captures.Count; i++)
                {
                    var entity = captures[i].Entity;
                    if (entity.IsIllegalElement)
                        AddElement(entity.Element, ref block, blocks);
                }
            }
            else
            {
                // Извлекаем все недопустимые элементы.
                for (int i = 0; i < captures.Count; i++)
                {
                    var entity = captures[i].Entity;
                    if (entity.IsIllegalElement)
                        AddElement(entity.Element, ref block, blocks);
                    else if (entity.IsModelMatch
                        && entity.Match != match
                        && entity.Match.Type != AccordanceTypes.Inconsistent)
                    {
                        this.capturesIterator.Reset(entity.Match);
                        while (this.capturesIterator.MoveNext())
                        {
                            var capture = this.capturesIterator.Current;
                            entity = capture.Entity;

                            // Всегда false для недопустимых сущностей.
                            if (capture.Success) // Обнаружен принимающий токен.
                            {
                                if (entity.IsElement) AddElement(entity.Element, ref block, blocks);
                            }
                            // Под захватом будет содержатся токен не достигнувший цели (для не принимающих состояний).
                            else if (entity.IsIllegalElement) AddElement(entity.Element, ref block, blocks);
                        }
                    }
                }
            }

            AddBlock(block, blocks);

            return blocks;
        }

        // An undeclared element is accepted anywhere, so it is moved only along with the
        // misplaced elements of its run, and a run of undeclared elements alone stays in place.
        private static void AddBlock(InconsistentBlock block, List<InconsistentBlock> blocks)
        {
            for (int i = 0; i < block.Count; i++)
            {
                if (block[i].DefinedInScheme)
                {
                    blocks.Add(block);
                    return;
                }
            }
        }

        // К предыдущему блоку добавляется очередной токен,
        // если очередной элемент не может быть добавлен, 
        // то формируется новый блок из очередного элемена и его родителя.
        private static void AddElement(SElement element, ref InconsistentBlock block, List<InconsistentBlock> blocks)
        {
            if (block.CanAddElement(element))
            {
                // Избегаем добавления комментариев и 
                // построенных элементов в блок для приведения.
                if (element.NodeType != SgmlNodeType.Comment && element.IsConstructedElement() == false)
                    block.Add(element);
            }
            else if (block.Count > 0)
            {
                // Завершаем формирование блока.
                AddBlock(block, blocks);

                // Начинаем новый блок с родителем элемента.
                block = new InconsistentBlock(element.Parent);

                // При формировании блока, пытаемся поместить в него недопустимый
                // элемент, если он не является построенным.
                if (block.CanAddElement(element) && element.IsConstructedElement() == false)
                    block.Add(element);
            }
        }
    }
}
