/*
 * Wraps one System.Xml node of an XMLDoc, giving access to its name, value, attributes and
 * children, plus XPath selection and XML or JSON output of that subtree. Each wrapper has its own
 * child and attribute cursors, so two wrappers of one node walk independently. When the owner
 * document came from JSON, names passed in are encoded into marker form before lookup and names
 * read back are decoded. The array flag is hidden from attribute walks and ToString. New children
 * are created by the wrapped node's XmlDocument and returned in new wrappers with the same owner.
 */
using System;
using System.Text;
using System.Xml;


namespace com.obrivia
{
  public class XMLNode
  {
    private XmlNode XMLnode;
    /// <summary>
    /// Next child GetNextNode returns; only Reset and RemoveNode move it back.
    /// </summary>
    private int ChildIndex;
    /// <summary>
    /// Next attribute GetNextAttribute returns; only Reset moves it back.
    /// </summary>
    private int AttrIndex;

    /// <summary>
    /// Read for its FromJSON flag and passed to every wrapper created here; it is separate from
    /// XmlNode.OwnerDocument, the System.Xml document that creates new children.
    /// </summary>
    public XMLDoc OwnerDocument;

    public XMLNode(XmlNode n, XMLDoc d)
    {
      XMLnode = n;
      OwnerDocument = d;
    }

    public XmlNode GetNode()
    {
      return XMLnode;
    }


    /// <summary>
    /// In a JSON document the marker strings become '#', '+', '@', '.' and '$' again and digit
    /// markers are deleted; otherwise the raw XML name is returned.
    /// </summary>
    public string Name()
    {
      string s = XMLnode.Name;
      if (OwnerDocument.FromJSON)
      {
        s = s.Replace(XMLDoc.JSON_HASHVALUE, "#");
        s = s.Replace(XMLDoc.JSON_PLUSVALUE, "+");
        s = s.Replace(XMLDoc.JSON_DIGITVALUE, "");
        s = s.Replace(XMLDoc.JSON_ATVALUE, "@");
        s = s.Replace(XMLDoc.JSON_PERIODVALUE, ".");
        s = s.Replace(XMLDoc.JSON_DOLLARVALUE, "$");
      }
      return s;
    }

    /// <summary>
    /// An element whose only child is text or CDATA returns that text; any other element yields
    /// XmlNode.Value, which is null for elements, while text and attribute nodes return their own
    /// value.
    /// </summary>
    public string Value()
    {
      if (XMLnode.NodeType == XmlNodeType.Element && XMLnode.ChildNodes.Count == 1)
      {
        if (XMLnode.FirstChild.NodeType == XmlNodeType.Text || XMLnode.FirstChild.NodeType == XmlNodeType.CDATA)
        {
          return XMLnode.InnerText;
        }
      }
      return XMLnode.Value;
    }

    /// <summary>
    /// Fills an empty node with text, replaces the text of a node holding one text or CDATA child,
    /// and otherwise sets XmlNode.Value, which throws for an element with other children.
    /// </summary>
    public void set_Value(String NewValue)
    {
      if (XMLnode.ChildNodes.Count == 0)
      {
        XMLnode.InnerText = NewValue;
      } else if (XMLnode.ChildNodes.Count == 1 && (XMLnode.FirstChild.NodeType == XmlNodeType.Text || XMLnode.FirstChild.NodeType == XmlNodeType.CDATA))
      {
        XMLnode.FirstChild.Value = NewValue;
      } else
      {
        XMLnode.Value = NewValue;
      }
    }

    public string Namespace()
    {
      return XMLnode.NamespaceURI;
    }

    /// <summary>
    /// The System.Xml XmlNodeType as an int; IsElement and IsText compare against it, and IsText
    /// counts CDATA as text.
    /// </summary>
    public int Type()
    {
      return (int)XMLnode.NodeType;
    }

    public bool IsElement()
    {
      return Type() == (int)XmlNodeType.Element;
    }

    public bool IsText()
    {
      return Type() == (int)XmlNodeType.Text || Type() == (int)XmlNodeType.CDATA;
    }

    public XMLNode AddNewElement(string tag)
    {
      return AddNewElement(tag, null);
    }

    /// <summary>
    /// Appends the new element as the last child; returns null when the wrapped node has no owning
    /// XmlDocument, as for an XmlDocument itself.
    /// </summary>
    public XMLNode AddNewElement(string tag, string Namespace)
    {
      XmlDocument doc = XMLnode.OwnerDocument;
      if (doc == null)
      {
        return null;
      }

      XmlElement el;
      if (Namespace == null)
        el = doc.CreateElement(tag);
      else
        el = doc.CreateElement(tag, Namespace);
      XMLnode.AppendChild(el);
      return new XMLNode(el, OwnerDocument);
    }

    public XMLNode AddTextNode(string Name, string Value)
    {
      return AddTextNode(Name, Value, null);
    }

    /// <summary>
    /// Creates &lt;Name&gt;Value&lt;/Name&gt; under this node and returns the element rather than
    /// the text, so set_IsArrayChild from JSONtoXMLnode lands on the element.
    /// </summary>
    public XMLNode AddTextNode(string Name, string Value, string Namespace)
    {
      XmlDocument doc = XMLnode.OwnerDocument;
      XmlText t = doc.CreateTextNode(Value);
      XmlElement el;
      if (Namespace == null)
        el = doc.CreateElement(Name);
      else
        el = doc.CreateElement(Name, Namespace);
      el.AppendChild(t);

      XMLnode.AppendChild(el);
      return new XMLNode(el, OwnerDocument);
    }

    /// <summary>
    /// The returned wrapper holds the CDATA section itself.
    /// </summary>
    public XMLNode AddCDataNode(string Value)
    {
      XmlDocument doc = XMLnode.OwnerDocument;
      XmlCDataSection c = doc.CreateCDataSection(Value);
      XMLnode.AppendChild(c);
      return new XMLNode(c, OwnerDocument);
    }

    /// <summary>
    /// If the removed child was already returned by GetNextNode, ChildIndex drops by one so the
    /// next call does not skip a sibling.
    /// </summary>
    public void RemoveNode(XMLNode n)
    {
      for (int i = 0; i < ChildIndex; ++i)
        if (XMLnode.ChildNodes.Item(i) == n.GetNode())
        {
          --ChildIndex;
          break;
        }
      XMLnode.RemoveChild(n.GetNode());
    }

    public void Reset()
    {
      ChildIndex = 0;
      AttrIndex = 0;
    }

    public bool HasNextNode()
    {
      return ChildIndex < XMLnode.ChildNodes.Count;
    }

    /// <summary>
    /// Non-elements report no attributes. The array flag is counted here too, so when it is the
    /// last attribute left in a JSON document, GetNextAttribute empties its outputs instead.
    /// </summary>
    public bool HasNextAttribute()
    {
      if (!(XMLnode is XmlElement))
        return false;
      return AttrIndex < XMLnode.Attributes.Count;
    }

    public XMLNode GetNextNode()
    {
      if (HasNextNode())
        return new XMLNode(XMLnode.ChildNodes.Item(ChildIndex++), OwnerDocument);
      return null;
    }

    public void GetNextAttribute(IDVariant Name, IDVariant Value)
    {
      GetNextAttribute(Name, Value, new IDVariant());
    }

    /// <summary>
    /// Fills Name, Value and Namespace from the next attribute and advances AttrIndex. In a JSON
    /// document the name is decoded, and the array flag is skipped by calling itself for the
    /// following attribute. With none left, all three are changed to type 0.
    /// </summary>
    public void GetNextAttribute(IDVariant Name, IDVariant Value, IDVariant Namespace)
    {
      if (HasNextAttribute())
      {
        XmlNode attr = XMLnode.Attributes.Item(AttrIndex++);
        string name = attr.Name;
        if (OwnerDocument.FromJSON)
        {
          name = name.Replace(XMLDoc.JSON_HASHVALUE, "#");
          name = name.Replace(XMLDoc.JSON_PLUSVALUE, "+");
          name = name.Replace(XMLDoc.JSON_DIGITVALUE, "");
          name = name.Replace(XMLDoc.JSON_ATVALUE, "@");
          name = name.Replace(XMLDoc.JSON_PERIODVALUE, ".");
          name = name.Replace(XMLDoc.JSON_DOLLARVALUE, "$");
          if (name.Equals(XMLDoc.JSON_ISARRAYCHILD))
          {
            GetNextAttribute(Name, Value, Namespace);
            return;
          }
        }
        Name.set(new IDVariant(name));
        Value.set(new IDVariant(attr.Value));
        Namespace.set(new IDVariant(attr.NamespaceURI));
      } else
      {
        Name.changeType(0);
        Value.changeType(0);
        Namespace.changeType(0);
      }
    }

    public bool HasAttribute(string Name)
    {
      return HasAttribute(Name, null);
    }

    public bool HasAttribute(string Name, string Namespace)
    {
      if (OwnerDocument.FromJSON)
      {
        Name = Name.Replace("#", XMLDoc.JSON_HASHVALUE);
        Name = Name.Replace("+", XMLDoc.JSON_PLUSVALUE);
        Name = Name.Replace("@", XMLDoc.JSON_ATVALUE);
        Name = Name.Replace(".", XMLDoc.JSON_PERIODVALUE);
        Name = Name.Replace("$", XMLDoc.JSON_DOLLARVALUE);
        if (Name.Length > 0 && Char.IsDigit(Name[0]))
        {
          String d = Name[0].ToString();
          Name = Name.Replace(d, XMLDoc.JSON_DIGITVALUE + d);
        }
      }

      if (Namespace != null)
      {
        return ((XmlElement)XMLnode).HasAttribute(Name, Namespace);
      }
      else
      {
        return XMLnode.Attributes[Name] != null;
      }
    }

    public string GetAttribute(string Name)
    {
      return GetAttribute(Name, null);
    }

    /// <summary>
    /// Uses the same name encoding as HasAttribute. On an element a missing attribute gives an
    /// empty string, as XmlElement.GetAttribute does, and a non-element gives null.
    /// </summary>
    public string GetAttribute(string Name, string Namespace)
    {
      if (OwnerDocument.FromJSON)
      {
        Name = Name.Replace("#", XMLDoc.JSON_HASHVALUE);
        Name = Name.Replace("+", XMLDoc.JSON_PLUSVALUE);
        Name = Name.Replace("@", XMLDoc.JSON_ATVALUE);
        Name = Name.Replace(".", XMLDoc.JSON_PERIODVALUE);
        Name = Name.Replace("$", XMLDoc.JSON_DOLLARVALUE);
        if (Char.IsDigit(Name[0]))
        {
          String d = Name[0].ToString();
          Name = Name.Replace(d, XMLDoc.JSON_DIGITVALUE + d);
        }
      }

      if (XMLnode is XmlElement)
        return Namespace == null ? ((XmlElement)XMLnode).GetAttribute(Name) : ((XmlElement)XMLnode).GetAttribute(Name, Namespace);
      return null;
    }

    public void SetAttribute(string Name, string Value)
    {
      SetAttribute(Name, Value, null);
    }

    /// <summary>
    /// Uses the same name encoding. With a namespace, a prefixed name such as xsi:type creates an
    /// attribute with that prefix, local name and namespace, while an unprefixed name is set by
    /// local name and namespace. Non-element nodes are left unchanged.
    /// </summary>
    public void SetAttribute(string Name, string Value, string Namespace)
    {
      if (OwnerDocument.FromJSON)
      {
        Name = Name.Replace("#", XMLDoc.JSON_HASHVALUE);
        Name = Name.Replace("+", XMLDoc.JSON_PLUSVALUE);
        Name = Name.Replace("@", XMLDoc.JSON_ATVALUE);
        Name = Name.Replace(".", XMLDoc.JSON_PERIODVALUE);
        Name = Name.Replace("$", XMLDoc.JSON_DOLLARVALUE);
        if (Char.IsDigit(Name[0]))
        {
          String d = Name[0].ToString();
          Name = Name.Replace(d, XMLDoc.JSON_DIGITVALUE + d);
        }
      }

      if (XMLnode is XmlElement)
      {
        if (Namespace == null)
        {
          ((XmlElement)XMLnode).SetAttribute(Name, Value);
        }
        else
        {
          if (Name.Contains(":"))
          {
            String[] ns = Name.Split(':');
            XmlAttribute attr = XMLnode.OwnerDocument.CreateAttribute(ns[0], ns[1], Namespace);
            attr.Value = Value;
            ((XmlElement)XMLnode).SetAttributeNode(attr);
          }
          else
          {
            ((XmlElement)XMLnode).SetAttribute(Name, Namespace, Value);
          }
        }
      }
    }

    public void RemoveAttribute(string Name)
    {
      RemoveAttribute(Name, null);
    }

    /// <summary>
    /// Uses the same name encoding; removes by qualified name, or by local name and namespace, and
    /// does nothing on non-elements.
    /// </summary>
    public void RemoveAttribute(string Name, string Namespace)
    {
      if (OwnerDocument.FromJSON)
      {
        Name = Name.Replace("#", XMLDoc.JSON_HASHVALUE);
        Name = Name.Replace("+", XMLDoc.JSON_PLUSVALUE);
        Name = Name.Replace("@", XMLDoc.JSON_ATVALUE);
        Name = Name.Replace(".", XMLDoc.JSON_PERIODVALUE);
        Name = Name.Replace("$", XMLDoc.JSON_DOLLARVALUE);
        if (Char.IsDigit(Name[0]))
        {
          String d = Name[0].ToString();
          Name = Name.Replace(d, XMLDoc.JSON_DIGITVALUE + d);
        }
      }

      if (XMLnode is XmlElement)
      {
        if (Namespace == null)
          ((XmlElement)XMLnode).RemoveAttribute(Name);
        else
          ((XmlElement)XMLnode).RemoveAttribute(Name, Namespace);
      }
    }

    /// <summary>
    /// Debug text. An element prints as name: a=1, b=2, with names decoded and the array flag left
    /// out, and values unquoted. Other nodes print as * name = value, or * name when Value is null;
    /// a text node gives * #text = hello.
    /// </summary>
    public override string ToString()
    {
      string name = XMLnode.Name;
      string value = XMLnode.Value;
      if (OwnerDocument.FromJSON)
      {
        name = name.Replace(XMLDoc.JSON_HASHVALUE, "#");
        name = name.Replace(XMLDoc.JSON_PLUSVALUE, "+");
        name = name.Replace(XMLDoc.JSON_DIGITVALUE, "");
        name = name.Replace(XMLDoc.JSON_ATVALUE, "@");
        name = name.Replace(XMLDoc.JSON_PERIODVALUE, ".");
        name = name.Replace(XMLDoc.JSON_DOLLARVALUE, "$");
      }

      if (IsElement())
      {
        StringBuilder sbuf = new StringBuilder(name);
        XmlNamedNodeMap attrs = XMLnode.Attributes;
        string sep = ": ";
        for (int i = 0; i < attrs.Count; ++i)
        {
          string attrName = attrs.Item(i).Name;
          if (OwnerDocument.FromJSON)
          {
            if (attrName.Equals(XMLDoc.JSON_ISARRAYCHILD))
              continue;
            attrName = attrName.Replace(XMLDoc.JSON_HASHVALUE, "#");
            attrName = attrName.Replace(XMLDoc.JSON_PLUSVALUE, "+");
            attrName = attrName.Replace(XMLDoc.JSON_DIGITVALUE, "");
            attrName = attrName.Replace(XMLDoc.JSON_ATVALUE, "@");
            attrName = attrName.Replace(XMLDoc.JSON_PERIODVALUE, ".");
            attrName = attrName.Replace(XMLDoc.JSON_DOLLARVALUE, "$");
          }
          sbuf.Append(sep + attrName + "=" + attrs.Item(i).Value);
          sep = ", ";
        }
        return sbuf.ToString();
      }
      else
        return "* " + name + (value != null ? " = " + value : "");
    }

    public string SaveToString()
    {
      return SaveToString(XMLDoc.FT_XML);
    }

    /// <summary>
    /// XML output is OuterXml, so array flags from a JSON load stay in the text, unlike
    /// XMLDoc.SaveToString. JSON output writes the element's value without its own name.
    /// </summary>
    public string SaveToString(int Format)
    {
      switch (Format)
      {
        case XMLDoc.FT_XML:
          return XMLnode.OuterXml;
        case XMLDoc.FT_JSON:
          return SaveToJSON();
        default:
          return "";
      }
    }

    /// <summary>
    /// Needs an element node; the cast fails for any other kind.
    /// </summary>
    private string SaveToJSON()
    {
      StringBuilder JSON = new StringBuilder();
      OwnerDocument.XmlToJSONnode(JSON, (XmlElement)GetNode(), false);
      return JSON.ToString();
    }

    /// <summary>
    /// GetAttribute's encoding leaves this name unchanged, since it holds none of the encoded
    /// characters and starts with a letter.
    /// </summary>
    public bool IsArrayChild()
    {
      return GetAttribute(XMLDoc.JSON_ISARRAYCHILD) == "1";
    }

    /// <summary>
    /// A flagged element is written inside a JSON array by XmlToJSONnode even when it has no
    /// same-named siblings.
    /// </summary>
    public void set_IsArrayChild(bool newValue)
    {
      if (newValue)
        SetAttribute(XMLDoc.JSON_ISARRAYCHILD, "1");
      else
        RemoveAttribute(XMLDoc.JSON_ISARRAYCHILD);
    }

    /// <summary>
    /// The XPath text is used as given, so in a JSON document the names in it must be the stored,
    /// encoded names; no match gives null.
    /// </summary>
    public XMLNode SelectSingleNode(string xpath)
    {
      XmlNode xn = XMLnode.SelectSingleNode(xpath);
      if (xn != null)
        return new XMLNode(xn, OwnerDocument);
      return null;
    }

    /// <summary>
    /// Each match, in document order, gets a new wrapper sharing this owner; no match gives an
    /// empty Collection.
    /// </summary>
    public Collection SelectNodes(string xpath)
    {
      XmlNodeList xnodes = XMLnode.SelectNodes(xpath);
      Collection c = new Collection();
      for (int i =0; i < xnodes.Count; ++ i)
      {
        c.Add(new XMLNode(xnodes.Item(i), OwnerDocument));
      }
      return c;
    }

  }
}
