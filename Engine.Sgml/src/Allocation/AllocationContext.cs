using Engine.Dtd.Schema;
using Engine.Sgml.Validation;
using Engine.Sgml.Validation.Rules;
using System.Collections.Generic;
using System.Linq;

namespace Engine.Sgml.Allocation
{
    /// <summary>
    /// Represents the context of automata and holds all state and role assemblies 
    /// for transformation and running.
    /// </summary>
    sealed class AllocationContext
    {
        /// <summary>
        /// Holds all registered automata strategies.
        /// </summary>
        IDictionary<string, IAllocationStrategy> strategies;

        /// <summary>
        /// Holds all registered block allocators.
        /// </summary>
        IDictionary<string, IBlockAllocator> blockAllocators;

        // Holds information of reterived blocks to adjust.
        BlockItemCollection blocks;

        /// <summary>
        /// Defines a set of validation rules. Every role is executed for all elements detected by the given scope.
        /// </summary>
        ValidationRuleCollection rules;

        /// <summary>
        /// Initialize a new instance of <see cref="AllocationContext"/>.
        /// </summary>
        internal AllocationContext(ValidationRuleCollection rules)
        {
            // The rules are passed on to BlockAllocator below, so they must exist before
            // registration.
            Guard.ArgumentNotNull(rules, "rules");

            this.rules = rules;
            strategies = new Dictionary<string, IAllocationStrategy>();
            blockAllocators = new Dictionary<string, IBlockAllocator>();
            blocks = new BlockItemCollection();

            // Register allocation strategies
            Register(new BlocksAllocationStrategy(), "BlocksAllocation");
            Register(new InnerBlocksAllocationStrategy(), "InnerBlocksAllocation");
            Register(new UncompletedBlocksAllocationStrategy(), "UncompletedBlocksAllocation");

            // Register filters
            Register(new BlockAllocator(rules), "BlockAllocator");
            Register(new InBlocksBlockAllocator(), "InBlocksAllocator");
            Register(new SurroundBlockAllocator(), "SurroundBlockAllocator");
        }

        /// <summary>
        /// Removes all transformation automata strategies from context.
        /// </summary>
        internal void Clear()
        {
            // Only strategies are cleared; block allocators and blocks remain registered.
            strategies.Clear();
        }

        /// <summary>
        /// Gets or sets the declaration used to search for symbolic interaction.
        /// </summary>
        public DtdSchema Schema { get; internal set; }

        /// <summary>
        /// Gets or sets the trace source that reports the allocations.
        /// </summary>
        public System.Diagnostics.TraceSource TraceSource { get; internal set; }

        /// <summary>
        /// Gets the scoped block that is executed on every iteration.
        /// </summary>
        public BlockItemCollection Blocks
        {
            get { return blocks; }
        }

        /// <summary>
        /// Gets the validation rules required on the context.
        /// </summary>
        public ValidationRuleCollection Rules
        {
            get { return rules; }
        }

        /// <summary>
        /// Gets all registered automata strategies.
        /// </summary>
        public IEnumerable<IAllocationStrategy> Strategies
        {
            get { return strategies.Values; }
        }

        /// <summary>
        /// Holds all registered block allocators.
        /// </summary>
        public IEnumerable<IBlockAllocator> BlockAllocators
        {
            get { return blockAllocators.Values; }
        }

        /// <summary>
        /// Registers a new transformation automate strategy to this context.
        /// </summary>
        /// <param name="strategy">The strategy that holds all transformation automata rules.</param>
        /// <param name="name">The name of the automata. It is used on searching methods.</param>
        public void Register(IAllocationStrategy strategy, string name)
        {
            Guard.ArgumentNotNull(strategy, "strategy");
            Guard.ArgumentNotNullOrEmpty(name, "name");

            // Registering under an existing name replaces the earlier entry rather than throwing.
            strategies[name] = strategy;
        }

        /// <summary>
        /// Registers a new inline block allocator.
        /// </summary>
        /// <param name="allocator">The block allocator.</param>
        /// <param name="name">The name.</param>
        public void Register(IBlockAllocator allocator, string name)
        {
            Guard.ArgumentNotNull(allocator, "allocator");
            Guard.ArgumentNotNullOrEmpty(name, "name");

            blockAllocators[name] = allocator;
        }

        /// <summary>
        /// Gets an allocation strategy previously registered in the context by the specified name.
        /// </summary>
        /// <param name="name">The lookup name of the role.</param>
        /// <returns>Returns a automata strategy previously registered.</returns>
        public IAllocationStrategy GetStrategy(string name)
        {
            Guard.ArgumentNotNullOrEmpty(name, "name");

            // The assert only fires in debug builds; in release an unknown name throws
            // KeyNotFoundException from the indexer.
            System.Diagnostics.Debug.Assert(strategies.ContainsKey(name));

            return strategies[name];
        }

        /// <summary>
        /// Gets a block allocator previously registered in the context by the specified name.
        /// </summary>
        /// <param name="name">The lookup name of the role.</param>
        /// <returns>Returns a block allocator previously registered.</returns>
        public IBlockAllocator GetBlockAllocator(string name)
        {
            Guard.ArgumentNotNullOrEmpty(name, "name");

            // As with strategies, an unregistered name throws KeyNotFoundException in release
            // builds.
            System.Diagnostics.Debug.Assert(blockAllocators.ContainsKey(name));

            return blockAllocators[name];
        }
    }
}
