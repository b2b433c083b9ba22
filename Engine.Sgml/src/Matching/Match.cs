using Engine;
using Engine.Dtd.Schema;
using System;
using System.Diagnostics;
using System.Linq;

namespace Engine.Sgml.Matching {
	/// <summary>
	/// Represents an accordance state of an element against a model.
	/// </summary>
	[DebuggerDisplay("{Type} {StartIndex} - {EndIndex}")]
	internal sealed class Match {

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private DModelGroups model;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private SElement ancestor;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private CaptureCollection captures;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Match parent;

		/// <summary>
		/// Initializes a new instance of the Match class.
		/// </summary>
		public Match(DModelGroups model, SElement ancestor, Match parent) {
			Guard.ArgumentNotNull(model, "model");
			Guard.ArgumentNotNull(ancestor, "ancestor");

			this.model = model;
			this.ancestor = ancestor;
			this.parent = parent;

			this.captures = new CaptureCollection();
		}

		/// <summary>
		/// Gets the accordance type of a model.
		/// </summary>
		public AccordanceTypes Type {
			get {
				// A model with no groups places no demands, so it counts as a full match whatever
				// was captured.
				if (model == DModelGroups.Empty || model.Count == 0)
					return AccordanceTypes.Full;

				// Failed captures and inclusions do not count as content. With nothing else
				// captured, the result is Partial if the model requires content and Empty if it
				// does not.
				if (captures.Count == 0 || !captures.Any(c => c.Success && !c.Entity.IsInclusion))
					return model.MustPresent() ? AccordanceTypes.Partial : AccordanceTypes.Empty;

				if (model.OrderType == DGroupOrderType.Sequence) {
					int i = 0;
					for (; i < captures.Count; i++) {
						if (captures[i].Success && !captures[i].Entity.IsInclusion)
							break;
					}

					if (i == captures.Count)
						return model.MustPresent() ? AccordanceTypes.Partial : AccordanceTypes.Empty;

					// After the first real capture, any later nested model match that is only
					// Partial makes the whole sequence Partial.
					for (int j = i + 1; j < captures.Count; j++) {
						if (captures[j].Success) {
							CaptureEntity entity = captures[j].Entity;
							if (!entity.IsInclusion && entity.IsModelMatch && entity.Match.Type == AccordanceTypes.Partial)
								return AccordanceTypes.Partial;
						}
					}

					// Otherwise the sequence takes its type from its first real capture: the
					// nested match's type, or Full for a plain element.
					CaptureEntity firstEntity = captures[i].Entity;
					if (firstEntity.IsModelMatch)
						return firstEntity.Match.Type;

					return AccordanceTypes.Full;
				}

				// Unlike the sequence branch, this check does not test Success, so a failed nested
				// capture that is not Full also makes the result Partial.
				if (captures.Any(c => c.Entity.IsModelMatch && c.Entity.Match.Type != AccordanceTypes.Full)) {
					return AccordanceTypes.Partial;
				} else {
					// Every required member of a group of any order must have a successful
					// capture; a choice is full with the one alternative it captured.
					for (int i = 0; model.OrderType == DGroupOrderType.AnyOrder && i < model.Count; i++) {
						if (model[i].MustPresent()) {
							Capture? cap = captures.FindBy(model[i]);
							if (cap == null || !cap.Value.Success)
								return AccordanceTypes.Partial;
						}
					}

					return AccordanceTypes.Full;
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance has matches.
		/// </summary>
		public bool HasMatches {
			get { return captures.Count > 0 && captures.Any(c => c.Success); }
		}

		/// <summary>
		/// Gets a model of this instance.
		/// </summary>
		public DModelGroups Model {
			get { return model; }
		}

		/// <summary>
		/// Gets matching elements.
		/// </summary>
		public CaptureCollection Captures {
			get { return captures; }
		}

		/// <summary>
		/// Gets and sets a parent model.
		/// </summary>
		public Match Parent {
			get { return parent; }
			internal set {
				Guard.ArgumentNotNull(value, "value");

				parent = value;
			}
		}

		/// <summary>
		/// Gets an element to which a parent element this instance belongs to.
		/// </summary>
		internal SElement Ancestor {
			get { return ancestor; }
		}



		public SElement EndElement {
			get {
				// With no successful capture, this match has no elements of its own. Its position
				// is taken from the nearest successful capture before it in the parent chain.
				if (IsInconsistent())
					return GetElementForInconsistent();

				Capture capture = Captures.Last(c => c.Success);

				return capture.Entity.IsElement ? capture.Entity.Element : capture.Entity.Match.EndElement;
			}
		}

		public SElement StartElement {
			get {
				if (IsInconsistent())
					return GetElementForInconsistent();

				Capture capture = Captures.First(c => c.Success);

				return capture.Entity.IsElement ? capture.Entity.Element : capture.Entity.Match.StartElement;
			}
		}

		/// <summary>
		/// Gets the starting index.
		/// </summary>
		public int StartIndex {
			get {
				if (IsInconsistent())
					return GetIndexForInconsistent();

				return StartElement.OrderIndex;
			}
		}

		internal int NextIndex {
			get {
				if (IsInconsistent())
					return GetIndexForInconsistent();

				// This is the index just past the last element. For example, an end element at 4
				// gives 5.
				return EndElement.OrderIndex + 1;
			}
		}

		/// <summary>
		/// Gets the ending index.
		/// </summary>
		public int EndIndex {
			get {
				if (IsInconsistent())
					return GetIndexForInconsistent();

				return EndElement.OrderIndex;
			}
		}

		/// <summary>
		/// Returns the index just after the preceding capture, or 0 when nothing precedes this
		/// match.
		/// </summary>
		private int GetIndexForInconsistent() {
			CaptureEntity? entity = GetPreviousCaptureEntity();
			if (entity == null)
				return 0;

			if (entity.Value.IsElement)
				return entity.Value.Element.OrderIndex + 1;

			return entity.Value.Match.NextIndex;
		}

		private SElement GetElementForInconsistent() {
			CaptureEntity? entity = GetPreviousCaptureEntity();
			if (entity == null)
				return null;

			if (entity.Value.IsElement)
				return entity.Value.Element;

			return entity.Value.Match.EndElement;
		}

		/// <summary>
		/// At each level, this finds the capture that holds the child and scans backward for a
		/// successful one. If there is none, it moves up a level with the parent as the new child.
		/// </summary>
		private CaptureEntity? GetPreviousCaptureEntity() {
			Match parent = this.parent;
			Match child = this;
			for (; parent != null; parent = parent.parent) {
				for (int i = 0; i < parent.captures.Count; i++) {
					if (Object.ReferenceEquals(parent.captures[i].Entity.Match, child)) {
						for (int j = i - 1; j >= 0; j--) {
							if (parent.captures[j].Success)
								return parent.captures[j].Entity;
						}
					}
				}
				child = parent;
			}
			return null;
		}

		private bool IsInconsistent() {
			return captures.Count == 0 || !captures.Any(c => c.Success);
		}
	}
}
