using System.Collections.Generic;
using System.Linq;
using Engine.Dtd.Schema;
using Engine.Sgml.Allocation;
using Engine.Sgml.Assembling;
using Engine.Sgml.Configuration;
using Engine.Sgml.Matching;
using Engine.Sgml.Merging;
using Engine.Sgml.Validation.Rules;

namespace Engine.Sgml.Validation
{
    /// <summary>
    /// Repairs a parsed document against its DTD: the children of each declared element are
    /// matched against its content model, the matches are merged, which puts elements in the order
    /// the model demands, and the elements no match takes are moved, surrounded or reported by the
    /// allocation strategies.
    /// </summary>
    internal sealed class DocumentValidator
    {
        private SgmlDocument document;
        private ValidationRuleCollection validationRules;
        private AllocationContext context;
        private ModelMatcher modelMatcher = new ModelMatcher();
        private MatchMerger matchMerger = new MatchMerger();
        private ElementAssembler assembler = new ElementAssembler();

        public DocumentValidator(SgmlDocument document, DtdSchema schema)
        {
            Guard.ArgumentNotNull(document, "document");
            Guard.ArgumentNotNull(schema, "schema");

            this.document = document;
            validationRules = new ValidationRuleCollection(schema.Names);
            context = new AllocationContext(validationRules);
            document.ValidatorBehavior.Rules = validationRules;
            document.ValidatorBehavior.Changed += OnBehaviorChanged;
        }

        /// <summary>
        /// Gets the rules the parser and the allocation use.
        /// </summary>
        public ValidationRuleCollection ValidationRules
        {
            get { return validationRules; }
        }

        public void Validate(SgmlDocument document)
        {
            Guard.ArgumentNotNull(document, "document");

            SElement root = document.Root.Nodes[document.Schema.Name];
            if (root == null)
                return;

            context.Schema = document.Schema;
            context.TraceSource = document.TraceSource;
            BlockItemCollection blocks = context.Blocks;
            blocks.Clear();

            Collect(root, blocks);

            if (blocks.Count > 0)
                context.GetStrategy("BlocksAllocation").Allocate(blocks, context);

            if (blocks.HasUncompleted())
                context.GetStrategy("UncompletedBlocksAllocation").Allocate(blocks, context);

            // Items whose blocks were all left in place are done; the others are matched again.
            blocks.RemoveAllocated();

            // An element that took a block is matched again as well, to put the block in order.
            for (int i = 0, count = blocks.Count; i < count; i++)
            {
                foreach (InconsistentBlock block in blocks[i].InconsistentBlocks)
                {
                    IList<InconsistentBlock> moved;
                    if (!object.ReferenceEquals(block.Ancestor, blocks[i].Ancestor) && !blocks.TryGetBlocks(block.Ancestor, out moved))
                        blocks.Add(block.Ancestor, new List<InconsistentBlock> { block });
                }
            }

            if (blocks.Count > 0)
                context.GetStrategy("InnerBlocksAllocation").Allocate(blocks, context);

            blocks.Clear();
        }

        /// <summary>
        /// Matches the element and then its descendants, merging the matches of each and keeping
        /// the blocks that still do not fit.
        /// </summary>
        private void Collect(SElement element, BlockItemCollection blocks)
        {
            if (element.NodeType == SgmlNodeType.Element &&
                element.HasDeclaration &&
                element.ContentModelType() == DContentModelType.Default)
            {
                IList<Capture> captures = modelMatcher.Match(element);
                if (!IsConsistent(captures, element.Declaration.ContentModel.Groups))
                {
                    bool uncompleted = !UncompletedBlocksAllocationStrategy.HasContent(captures) &&
                        captures.Any(c => c.Entity.IsModelMatch && c.Entity.Match.Type == AccordanceTypes.Partial) &&
                        assembler.BuildRequired(element);

                    SElement[] children = element.Nodes.ToArray();
                    IList<InconsistentBlock> inconsistentBlocks = matchMerger.Merge(captures);

                    // The merge moves children to the places their model items take.
                    for (int i = 0; i < children.Length; i++)
                        if (children[i].OrderIndex != i && object.ReferenceEquals(children[i].Parent, element))
                            document.TraceSource.TraceMoveElement(element, children[i], children[i].OrderIndex);
                    if (inconsistentBlocks.Count > 0 || uncompleted)
                        blocks.Add(element, inconsistentBlocks, uncompleted);
                }
            }

            for (SElement child = element.FirstNode; child != null; child = child.NextNode)
                Collect(child, blocks);
        }

        /// <summary>
        /// The children fit when every capture is a match that is full or needs nothing, and a
        /// model that does not recur is matched once.
        /// </summary>
        private static bool IsConsistent(IList<Capture> captures, DModelGroups model)
        {
            if (!captures.All(c => c.Entity.IsModelMatch &&
                (c.Entity.Match.Type == AccordanceTypes.Full || c.Entity.Match.Type == AccordanceTypes.Empty)))
                return false;

            return captures.Count == 1 || model.CanRecur();
        }

        /// <summary>
        /// Without the DTD the only rule is the empty one, which keeps the tree as written; with it
        /// the rules are set up again for the document's schema.
        /// </summary>
        private void OnBehaviorChanged(object sender, BehaviorChangedEventArgs e)
        {
            if (e.Name != "DtdDisabled")
                return;

            if (document.ValidatorBehavior.DtdDisabled)
            {
                validationRules.Clear();
                validationRules.Add(ValidationRuleCollection.EmptyRule);
            }
            else if (document.Schema != null)
                validationRules.Initialize(document.Schema, document.ValidatorBehavior);
        }
    }
}
