/*
 * Makes sure the document node ends up with one root element. An empty document is returned
 * unchanged. If a root already exists, the nodes around it are moved into it; if none exists, one
 * is built. Which child counts as the root depends on the document: it is the first element child
 * when the DTD is disabled or the document is XML using the embedded schema, and otherwise the
 * child named after the schema.
 */
namespace Engine.Sgml.Validation {
  using Engine.Dtd.Schema;

  internal sealed class RootElementValidator : IElementValidator {
    private SgmlDocument document;

    public RootElementValidator(SgmlDocument document) {
      Guard.ArgumentNotNull(document, "document");
      this.document = document;
    }

    public SElement Validate(SElement element, SElement node) {
      if(element.Nodes.Count == 0)
        return element;
      else {
        var root = GetRootElement(element);
        if(root == null)
          BuildRootElement(element, out root);
        else {
          // Nodes before the root are added to its front starting from the nearest one, so their
          // order is kept. Example: a document type at 0 and the root at 3 give first = 1, so node
          // 2 is added first and then node 1, leaving 1, 2. Leading document type and processing
          // instruction nodes stay outside the root.
          var index = root.OrderIndex - 1;
          var first = 0;
          for(var child = element.Nodes.FirstElement;
            (child != null && child.NodeType == SgmlNodeType.DocumentType) || child.NodeType == SgmlNodeType.ProcessingInstruction;
            child = child.NextNode) {
            first++;
          }
          while(index >= first) {
            root.AddFirst(element.Nodes[index--]);
          }
          index = root.OrderIndex + 1;
          while(index != element.Nodes.Count) {
            root.Add(element.Nodes[index]);
          }
        }
        return root;
      }
    }

    private void BuildRootElement(SElement top, out SElement root) {
      var schema = document.Schema;
      // For XML with the embedded schema, the new root takes the document type declaration's local
      // name, or the schema name when there is no declaration. It is then reported through the
      // document's trace source.
      if(document.DocumentType == SgmlDocumentType.Xml && document.IsSchemaInternal) {
        root = top.Nodes.Push();
        root.Clear();
        var node = top.Nodes.FirstElement;
        for(; node != null; node = node.NextNode) {
          if(node.NodeType == SgmlNodeType.DocumentType) {
            root.Name = node.LocalName;
            break;
          }
        }
        if(node == null)
          root.Name = schema.Name.ToString();
        root.NodeType = SgmlNodeType.Element;
        root.Parent = top;
        root.LineNumber = 0;
        root.LinePosition = 0;
        document.TraceSource.TraceConstructedElement(root, top);
      }
      else {
        root = top.Nodes.Push();
        root.Clear();
        root.Name = schema.Name.ToString();
        root.DName = schema.Name;
        root.Declaration = schema.RootDeclaration;
        root.NodeType = SgmlNodeType.Element;
        root.Parent = top;
        root.LineNumber = 0;
        root.LinePosition = 0;
        var index = 0;
        // Starting at 1 keeps a leading document type declaration outside the new root.
        if(top.Nodes.FirstElement.NodeType == SgmlNodeType.DocumentType)
          index = 1;
        while(index < top.Nodes.Count - 1) {
          root.Add(top.Nodes[index]);
        }
      }
    }

    private SElement GetRootElement(SElement top) {
      if(document.ValidatorBehavior.DtdDisabled ||
        (document.DocumentType == SgmlDocumentType.Xml && document.IsSchemaInternal)) {
        var node = top.Nodes.FirstElement;
        while(node != null && node.NodeType != SgmlNodeType.Element) {
          node = node.NextNode;
        }
        return node;
      }
      else return top.Nodes[document.Schema.Name];
    }
  }

}
