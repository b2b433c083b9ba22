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

            if (block.Count != 0) blocks.Add(block);

            return blocks;
        }

        // К предыдущему блоку добавляется очередной токен,
        // если очередной элемент не может быть добавлен, 
        // то формируется новый блок из очередного элемена и его родителя.
        private static void AddElement(SElement element, ref InconsistentBlock block, List<InconsistentBlock> blocks)
        {
            // Недоопределенные элементы здесь игнорируются, в качестве допустимых.
            if (element.DefinedInScheme)
            {
                if (block.CanAddElement(element))
                {
                    // Избегаем добавления комментариев и 
                    // построенных элементов в блок для приведения.
                    if (element.NodeType != SgmlNodeType.Comment && element.IsCunstructedElement() == false)
                        block.Add(element);
                }
                else if (block.Count > 0)
                {
                    // Завершаем формирование блока.
                    blocks.Add(block);

                    // Начинаем новый блок с родителем элемента.
                    block = new InconsistentBlock(element.Parent);

                    // При формировании блока, пытаемся поместить в него недопустимый
                    // элемент, если он не является построенным.
                    if (block.CanAddElement(element) && element.IsCunstructedElement() == false)
                        block.Add(element);
                }
            }
            else if (block.Count > 0)
            {
                // Если достигнут неопределенный токен, то считаем его ограничителем.
                blocks.Add(block);

                // Начинаем формирование нового блока для вывода ошибки несоответствия.
                // Родителями становятся элементы с моделью.
                block = new InconsistentBlock(element.Parent);
            }
        }
    }
}
