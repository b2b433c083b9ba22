namespace Engine.Sgml
{
  /// <summary>
  /// Helper methods for SGML elements.
  /// </summary>
  public static class SElementExtension
  {
    /// <summary>
    /// Gets the attribute of the element with the specified name.
    /// </summary>
    /// <param name="element">The element.</param>
    /// <param name="name">The attribute name.</param>
    /// <returns>The attribute, or null if the element has none with the name.</returns>
    public static SAttribute Attributes(this SElement element, string name)
    {
      Guard.ArgumentNotNull(element, "element");
      return element.Attribute(name);
    }
  }
}
