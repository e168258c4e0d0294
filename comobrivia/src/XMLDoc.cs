/*
 * Wraps a System.Xml XmlDocument so callers can build, walk, load and save it as XML text or as
 * JSON. JSON input is parsed by IDL.ParseJSON and rebuilt by JSONtoXMLnode as elements and
 * attributes under a Root_JSON element. Along the way, '#', '+', '@', '.', '$' and a leading digit
 * in keys are swapped for marker strings, and array items are flagged with a JSON_ISARRAYCHILD
 * attribute. The FromJSON flag then tells name-reading methods here and in XMLNode to swap the
 * markers back. JSON output runs through SaveToJSON, XmlToJSONnode, StoreChildNode and OutputNode,
 * which group same-named children into arrays. A ChildIndex cursor walks the top-level children,
 * and Load and LoadFromString rewind it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;
using System.Xml.Schema;

namespace com.obrivia
{
  /// <summary>
  /// Every XMLNode handed out keeps a reference back to this instance, so the FromJSON flag their
  /// name methods read is the one set here.
  /// </summary>
  public class XMLDoc
  {
    /// <summary>
    /// Format codes taken by Save, Load, SaveToString and SaveToStream; any other value makes those
    /// switches do nothing, or return an empty string in SaveToString.
    /// </summary>
    public const int FT_XML = 0;
    public const int FT_JSON = 1;

    /// <summary>
    /// Millisecond counts in /Date(n)/ strings are measured from this UTC instant.
    /// </summary>
    internal static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// Element that wraps everything rebuilt from JSON. SaveToJSON writes a root with this name
    /// (compared case-insensitively) without its name, and LoadFromJSON drops it when it holds a
    /// single unflagged element.
    /// </summary>
    public const String ROOT_JSON = "Root_JSON";

    public const String JSON_IGNORENAME = "JSON_IGNORENAME";
    /// <summary>
    /// Attribute set to "1" on elements made from JSON array items; it forces array output in
    /// XmlToJSONnode and is hidden from attribute walks, JSON output and ToString.
    /// </summary>
    public const String JSON_ISARRAYCHILD = "JSON_ISARRAYCHILD";

    /// <summary>
    /// Text values that OutputNode writes as the JSON literals null, true, false and [] instead of
    /// as quoted strings.
    /// </summary>
    public const String NULL_VALUE = "~~IOTNULL~~";
    public const String TRUE_VALUE = "~~TRUE~~";
    public const String FALSE_VALUE = "~~FALSE~~";
    public const String EMPTY_ARRAY = "~~EMPTY~~";

    /// <summary>
    /// Markers put in place of '#', '+', '@', '.' and '$' in names, with JSON_DIGITVALUE set before
    /// a leading digit; readers replace them back and delete the digit marker.
    /// </summary>
    internal const String JSON_HASHVALUE = "cCCCCCCCC";
    internal const String JSON_PLUSVALUE = "pPPPPPPPP";
    internal const String JSON_DIGITVALUE = "nNNNNNNNN";
    internal const String JSON_ATVALUE = "aAAAAAAAA";
    internal const String JSON_PERIODVALUE = "dDDDDDDDD";
    internal const String JSON_DOLLARVALUE = "lLLLLLLLL";

    /// <summary>
    /// LoadFromJSON replaces this with a new XmlDocument, so a reference taken earlier from
    /// GetDocument then points at the old one.
    /// </summary>
    private XmlDocument XMLdoc;
    /// <summary>
    /// Index of the next top-level child GetNextNode returns; RemoveNode lowers it when a child
    /// already passed is removed, so the walk does not skip one.
    /// </summary>
    private int ChildIndex;
    /// <summary>
    /// Set by LoadFromJSON, and this file only ever sets it to true; while it is true, names read
    /// from this document and its nodes are turned back from marker form.
    /// </summary>
    internal bool FromJSON;

    /// <summary>
    /// Starts from an empty document; a root comes from AddNewElement or from loading.
    /// </summary>
    public XMLDoc()
    {
      XMLdoc = new XmlDocument();
      XmlDeclaration xmldecl = XMLdoc.CreateXmlDeclaration("1.0", null, null);
      xmldecl.Encoding = "UTF-8";
      xmldecl.Standalone = "yes";
    }

    /// <summary>
    /// Keeps the caller's document by reference, so changes made through this object and its nodes
    /// show in that XmlDocument; ChildIndex starts at 0 and FromJSON is false.
    /// </summary>
    public XMLDoc(XmlDocument doc)
    {
      XMLdoc = doc;
    }

    public XmlDocument GetDocument()
    {
      return XMLdoc;
    }

    /// <summary>
    /// Returns a fresh wrapper on each call, so its cursors start at 0; with no root element the
    /// wrapped node is null.
    /// </summary>
    public XMLNode GetRootNode()
    {
      return new XMLNode(XMLdoc.DocumentElement, this);
    }

    public XMLNode AddNewElement(string tag)
    {
      return AddNewElement(tag, null);
    }

    /// <summary>
    /// Appends straight to the document, so the element becomes the root; XmlDocument allows only
    /// one root element, so a second call throws.
    /// </summary>
    public XMLNode AddNewElement(string tag, string namespaceURI)
    {
      XmlElement el;
      if (namespaceURI == null)
        el = XMLdoc.CreateElement(tag);
      else
        el = XMLdoc.CreateElement(tag, namespaceURI);

      XMLdoc.AppendChild(el);
      return new XMLNode(el, this);
    }

    /// <summary>
    /// Scans only the children GetNextNode has already returned; if the node is one of them,
    /// ChildIndex drops by one because every later child shifts down a slot. Example: with children
    /// A, B, C and ChildIndex 2, removing A sets it to 1, so the next call still returns C.
    /// </summary>
    public void RemoveNode(XMLNode n)
    {
      for (int i = 0; i < ChildIndex; ++i)
        if (XMLdoc.ChildNodes.Item(i) == n.GetNode())
        {
          --ChildIndex;
          break;
        }

      XMLdoc.RemoveChild(n.GetNode());
    }

    public void Save(String FileName)
    {
      Save(FileName, FT_XML);
    }

    /// <summary>
    /// XML goes through an XmlWriter with default settings. JSON is built in memory by SaveToJSON,
    /// encoded as UTF-8 and copied into the file in 4096-byte chunks, and FileMode.Create replaces
    /// any existing file.
    /// </summary>
    public void Save(String FileName, int Format)
    {
      switch (Format)
      {
        case FT_XML:
          XmlWriter w = XmlWriter.Create(FileName);
          XMLdoc.Save(w);
          w.Close();
          break;
        case FT_JSON:
          FileStream fs = new FileStream(FileName, FileMode.Create);
          MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(SaveToJSON()));
          BufferedStream bs = new BufferedStream(ms);
          byte[] b = new byte[4096];
          int read;
          while ((read = bs.Read(b, 0, b.Length)) > 0)
          {
            fs.Write(b, 0, read);
          }
          fs.Close();
          break;
      }
    }

    public void Load(String FileName)
    {
      Load(FileName, FT_XML);
    }

    /// <summary>
    /// In both formats the finally block rewinds ChildIndex and closes the reader whether loading
    /// succeeded or threw; exceptions reach the caller.
    /// </summary>
    public void Load(String FileName, int Format)
    {
      switch (Format)
      {
        case FT_XML:
          XmlReader r = XmlReader.Create(FileName);
          try
          {
            XMLdoc.Load(r);
          } catch (Exception ex)
          {
            throw ex;
          } finally
          {
            Reset();
            r.Close();
          }
          break;
        case FT_JSON:
          StreamReader sr = new StreamReader(FileName);
          try
          {
            LoadFromJSON(sr.ReadToEnd());
          } catch (Exception ex)
          {
            throw ex;
          } finally
          {
            Reset();
            sr.Close();
          }
          break;
      }
    }

    /// <summary>
    /// Rewinds the top-level walk so GetNextNode starts again at the first child.
    /// </summary>
    public void Reset()
    {
      ChildIndex = 0;
    }

    public bool HasNextNode()
    {
      return ChildIndex < XMLdoc.ChildNodes.Count;
    }

    /// <summary>
    /// Returns null once every top-level child has been returned; the cursor advances only when a
    /// node is returned.
    /// </summary>
    public XMLNode GetNextNode()
    {
      if (HasNextNode())
        return new XMLNode(XMLdoc.ChildNodes.Item(ChildIndex++), this);
      return null;
    }

    public string SaveToString()
    {
      return SaveToString(FT_XML);
    }

    public string SaveToString(int Format)
    {
      switch (Format)
      {
        case FT_XML:
          StringWriter sw = new Utf8StringWriter();
          XMLdoc.Save(sw);
          sw.Close();
          // For a JSON-built document the array flags are cut from the text; the match needs the
          // attribute exactly as the serializer writes it, with one leading space and the value
          // "1" in double quotes.
          if (FromJSON)
          {
            return sw.ToString().Replace(" " + XMLDoc.JSON_ISARRAYCHILD + "=\"1\"", "");
          }
          return sw.ToString();
        case FT_JSON:
          return SaveToJSON();
        default:
          return "";
      }
    }

    // The text is sent and stored as UTF-8, so its declaration says utf-8 (not a StringWriter's utf-16).
    internal class Utf8StringWriter : StringWriter { public override Encoding Encoding { get { return Encoding.UTF8; } } }

    public void SaveToStream(StreamWriter outstr)
    {
      SaveToStream(outstr, FT_XML);
    }

    /// <summary>
    /// The writer stays with the caller, who must flush and close it.
    /// </summary>
    public void SaveToStream(StreamWriter outstr, int Format)
    {
      switch (Format)
      {
        case FT_XML:
          XMLdoc.Save(outstr);
          break;
        case FT_JSON:
          outstr.Write(SaveToJSON());
          break;
      }
    }

    public bool LoadFromString(String XML)
    {
      return LoadFromString(XML, -1);
    }

    /// <summary>
    /// Format -1 means detect: the first '&lt;' or '{' in the text decides, and text with neither
    /// is read as XML. Example: "  {\"a\":1}" is read as JSON, while "&lt;a/&gt;" or "abc" is read
    /// as XML. Any load failure is written to standard error and returned as false rather than
    /// thrown.
    /// </summary>
    public bool LoadFromString(String XML, int Format)
    {
      if (Format == -1)
      {
        Format = FT_XML;
        for (int i = 0; i < XML.Length; ++i)
        {
          char c = XML[i];
          if (c == '<')
          {
            break;
          } else if (c == '{')
          {
            Format = FT_JSON;
            break;
          }
        }
      }

      try
      {
        switch (Format)
        {
          case FT_XML:
            // With no resolver, LoadXml resolves no external DTDs or entities.
            XMLdoc.XmlResolver = null;
            XMLdoc.LoadXml(XML);
            Reset();
            return true;
          case FT_JSON:
            LoadFromJSON(XML);
            Reset();
            return true;
        }
      } catch (Exception e)
      {
        System.Console.Error.WriteLine("[XMLDoc::LoadFromString] Exception while loading XML from string: "+e.Message+"\n"+e.StackTrace);
        System.Console.Error.Flush();
      }
      return false;
    }

    /// <summary>
    /// Validates a reparsed copy of the serialized XML, so the wrapped document is untouched. XSD
    /// is the schema URI or path given to the schema set, and the first error or warning raised
    /// stops validation as an Exception carrying its message.
    /// </summary>
    public void Validate(String XSD)
    {
      XmlDocument doc = new XmlDocument();
      doc.XmlResolver = null;
      doc.LoadXml(SaveToString());

      doc.Schemas.Add(null, XSD);
      doc.Validate(new ValidationEventHandler(ValidationEventHandler));
    }

    private void ValidationEventHandler(object sender, ValidationEventArgs e)
    {
      throw new System.Exception            (e.Message);
    }

    /// <summary>
    /// A root named Root_JSON stands for the unnamed top-level JSON object and is written as that
    /// object. Any other root is wrapped as { "name": ... }, and a document without a root yields
    /// an empty string.
    /// </summary>
    private string SaveToJSON()
    {
      StringBuilder sbJSON = new StringBuilder();
      if (XMLdoc.DocumentElement != null)
      {
        if (String.Compare(XMLdoc.DocumentElement.Name, XMLDoc.ROOT_JSON, true) == 0)
        {
          XmlToJSONnode(sbJSON, XMLdoc.DocumentElement, false);
        } else
        {
          sbJSON.Append("{ ");
          XmlToJSONnode(sbJSON, XMLdoc.DocumentElement, true);
          sbJSON.Append("}");
        }
      }
      return sbJSON.ToString();
    }

    /// <summary>
    /// Writes one element as a JSON value, preceded by its key when showNodeName is set. An element
    /// whose children are two or more text nodes becomes an array of those texts. Otherwise
    /// attributes and children are gathered by name and each name is written once, as a single
    /// value or as an array.
    /// </summary>
    public void XmlToJSONnode(StringBuilder sbJSON, XmlElement node, bool showNodeName)
    {
      if (showNodeName)
      {
        String name = node.Name;
        if (FromJSON)
        {
          name = name.Replace(XMLDoc.JSON_HASHVALUE, "#");
          name = name.Replace(XMLDoc.JSON_PLUSVALUE, "+");
          name = name.Replace(XMLDoc.JSON_DIGITVALUE, "");
          name = name.Replace(XMLDoc.JSON_ATVALUE, "@");
          name = name.Replace(XMLDoc.JSON_PERIODVALUE, ".");
          name = name.Replace(XMLDoc.JSON_DOLLARVALUE, "$");
        }
        sbJSON.Append(@"""" + XMLDoc.SafeJSON(name) + @""": ");
      }

      // Only two or more XmlText children count; a single text child falls to the object branch
      // and is written under the key value.
      bool hasTextChildren = node.ChildNodes.Count > 1;
      foreach (XmlNode xn in node.ChildNodes)
      {
        if (!(xn is XmlText))
        {
          hasTextChildren = false;
          break;
        }
      }
      if (hasTextChildren)
      {
        sbJSON.Append("[ ");
        foreach (XmlNode kid in node.ChildNodes)
          OutputNode("", kid.InnerText, sbJSON, false);
        // Drops the ", " that OutputNode appends after each item.
        sbJSON.Remove(sbJSON.Length - 2, 2);
        sbJSON.Append(" ]");
        return;
      }

      sbJSON.Append("{");
      {
        // Parallel lists: childNodeNames[i] is a distinct name in first-seen order and
        // childNodes[i] is the ArrayList of every value stored under it, attributes first, then
        // children.
        ArrayList childNodeNames = new ArrayList();
        ArrayList childNodes = new ArrayList();

        // Add attributes as childnodeNames
        if (node.Attributes != null)
        {
          foreach (XmlAttribute attr in node.Attributes)
          {
            if (!attr.Name.Equals(XMLDoc.JSON_ISARRAYCHILD))
              StoreChildNode(childNodeNames, childNodes, attr.Name, attr.InnerText);
          }
        }

        // Add child nodes
        foreach (XmlNode kid in node.ChildNodes)
        {
          // Text is stored under the key value; comments, CDATA sections and other node kinds are
          // left out.
          if (kid is XmlText)
            StoreChildNode(childNodeNames, childNodes, "value", kid.InnerText);
          else if (kid is XmlElement)
            StoreChildNode(childNodeNames, childNodes, kid.Name, kid);
        }

        // output all stored childNodes
        for (int i = 0; i < childNodeNames.Count; ++i)
        {
          String nodeName = (String)childNodeNames[i];
          ArrayList alChild = (ArrayList)childNodes[i];
          // A name with one value is written as a plain key unless that value is a flagged
          // element, which keeps one-item arrays intact. Example: {"a":[{"b":1}]} loads as one
          // flagged a element and is written again as "a": [ { "b": 1 } ].
          if (alChild.Count == 1 && !((alChild[0] is XmlElement) && ((XmlElement)alChild[0]).GetAttribute(XMLDoc.JSON_ISARRAYCHILD) == "1"))
          {
            OutputNode(nodeName, alChild[0], sbJSON, true);
          } else
          {
            sbJSON.Append(@"""" + XMLDoc.SafeJSON(nodeName) + @""": [ ");
            foreach (object o in alChild)
            {
              OutputNode(nodeName, o, sbJSON, false);
            }
            sbJSON.Remove(sbJSON.Length - 2, 2);
            sbJSON.Append(" ], ");
          }
        }
        // Removes the last trailing ", "; an element with nothing to write comes out as "{ }".
        if (childNodeNames.Count > 0)
          sbJSON.Remove(sbJSON.Length - 2, 2);
        sbJSON.Append(" }");
      }
    }

    /// <summary>
    /// Appends a value to its name's list, creating the list the first time the name is seen. Names
    /// are decoded first, so grouping uses the JSON-side name. An element without attributes is
    /// reduced: with no children it becomes null, and with one text child it becomes that text, so
    /// &lt;a&gt;5&lt;/a&gt; is later written as "a": 5. Elements with attributes, the array flag
    /// included, stay elements.
    /// </summary>
    private void StoreChildNode(ArrayList childNodeNames, ArrayList childNodes, String nodeName, Object nodeValue)
    {
      if (FromJSON)
      {
        nodeName = nodeName.Replace(XMLDoc.JSON_HASHVALUE, "#");
        nodeName = nodeName.Replace(XMLDoc.JSON_PLUSVALUE, "+");
        nodeName = nodeName.Replace(XMLDoc.JSON_DIGITVALUE, "");
        nodeName = nodeName.Replace(XMLDoc.JSON_ATVALUE, "@");
        nodeName = nodeName.Replace(XMLDoc.JSON_PERIODVALUE, ".");
        nodeName = nodeName.Replace(XMLDoc.JSON_DOLLARVALUE, "$");
      }

      if (nodeValue is XmlElement)
      {
        XmlNode xn = (XmlNode)nodeValue;
        if (xn.Attributes.Count == 0)
        {
          XmlNodeList nl = xn.ChildNodes;
          if (nl.Count == 0)
          {
            nodeValue = null;
          } else if (nl.Count == 1 && (nl[0] is XmlText))
          {
            nodeValue = ((XmlText)nl[0]).InnerText;
          }
        }
      }

      int idx = childNodeNames.IndexOf(nodeName);
      ArrayList al;
      if (idx == -1)
      {
        al = new ArrayList();
        childNodeNames.Add(nodeName);
        childNodes.Add(al);
      } else
      {
        al = (ArrayList)childNodes[idx];
      }

      al.Add(nodeValue);
    }

    /// <summary>
    /// Writes one value followed by ", ". A string is tried in order: a "$asString$" prefix is
    /// stripped and the rest forced into a quoted string; then text isJSONnumber accepts goes out
    /// unquoted; then the four marker values become null, true, false or []; anything else is
    /// quoted. Example: "42" gives 42, but "$asString$42" gives "42".
    /// </summary>
    private void OutputNode(String childname, Object alChild, StringBuilder sbJSON, bool showNodeName)
    {
      if (FromJSON)
      {
        childname = childname.Replace(XMLDoc.JSON_HASHVALUE, "#");
        childname = childname.Replace(XMLDoc.JSON_PLUSVALUE, "+");
        childname = childname.Replace(XMLDoc.JSON_DIGITVALUE, "");
        childname = childname.Replace(XMLDoc.JSON_ATVALUE, "@");
        childname = childname.Replace(XMLDoc.JSON_PERIODVALUE, ".");
        childname = childname.Replace(XMLDoc.JSON_DOLLARVALUE, "$");
      }

      // A marked element holding only a text is a scalar item of an array: it is written as that text.
      XmlElement item = alChild as XmlElement;
      if (item != null && item.Attributes.Count == 1 && item.GetAttribute(XMLDoc.JSON_ISARRAYCHILD) == "1" && item.ChildNodes.Count == 1 && item.FirstChild is XmlText)
        alChild = item.InnerText;

      if (alChild == null)
      {
        if (showNodeName)
          sbJSON.Append(@"""" + XMLDoc.SafeJSON(childname) + @""": ");
        sbJSON.Append("null");
      } else if (alChild is String)
      {
        if (showNodeName)
          sbJSON.Append(@"""" + XMLDoc.SafeJSON(childname) + @""": ");
        String value = (String)alChild;
        if (value.StartsWith("$asString$"))
          sbJSON.Append(@"""" + XMLDoc.SafeJSON(value.Substring("$asString$".Length)) + @"""");
        else if (isJSONnumber(value))
          sbJSON.Append(value);
        else if (value.Equals(XMLDoc.NULL_VALUE))
          sbJSON.Append("null");
        else if (value.Equals(XMLDoc.TRUE_VALUE))
          sbJSON.Append("true");
        else if (value.Equals(XMLDoc.FALSE_VALUE))
          sbJSON.Append("false");
        else if (value.Equals(XMLDoc.EMPTY_ARRAY))
          sbJSON.Append("[]");
        else
          sbJSON.Append(@"""" + XMLDoc.SafeJSON(value) + @"""");
      } else
      {
        XmlToJSONnode(sbJSON, (XmlElement)alChild, showNodeName);
      }
      sbJSON.Append(", ");
    }

    internal static String SafeJSON(String sIn)
    {
      StringBuilder sb = new StringBuilder(sIn.Length);
      foreach (char ch in sIn)
      {
        if (Char.IsControl(ch) || ch == '\'')
        {
          int ich = (int)ch;
          sb.Append(@"\u" + ich.ToString("x4"));
          continue;
        } else if (ch == '\"' || ch == '\\')
        {
          sb.Append('\\');
        }
        sb.Append(ch);
      }
      return sb.ToString();
    }

    /// <summary>
    /// A top-level array is wrapped as an object with keys item1, item2 and so on, so it can hang
    /// under Root_JSON. If the root ends with exactly one unflagged element child and no
    /// attributes, that child becomes the document root. Example: {"order":{"id":1}} yields
    /// &lt;order id="1"/&gt;, while {"id":1} keeps Root_JSON carrying attribute id. A parse result
    /// that is neither an array nor a Dictionary fails the cast and is thrown.
    /// </summary>
    private void LoadFromJSON(String json)
    {
      try
      {
        object parsed = IDL.ParseJSON(json);
        if (parsed is object[])
        {
          Dictionary<String, object> arrayWrapper = new Dictionary<String, object>();
          for (int i = 0; i < ((object[])parsed).Length; ++i)
          {
            object value = ((object[])parsed)[i];
            String key = "item" + (i + 1);
            arrayWrapper[key] = value;
          }
          parsed = arrayWrapper;
        }

        XMLdoc = new XmlDocument();
        FromJSON = true;
        XmlElement root = XMLdoc.CreateElement(ROOT_JSON);
        JSONtoXMLnode((Dictionary<String, object>)parsed, new XMLNode(root, this));
        if (root.Name.Equals(ROOT_JSON) && root.ChildNodes.Count == 1 && root.Attributes.Count == 0 && (root.ChildNodes[0] is XmlElement) && ((XmlElement)root.ChildNodes[0]).GetAttribute(XMLDoc.JSON_ISARRAYCHILD) != "1")
          XMLdoc.AppendChild(root.ChildNodes[0]);
        else
          XMLdoc.AppendChild(root);
      } catch (Exception e)
      {
        // Rethrows the inner exception when there is one, so the caller sees the underlying error
        // instead of its wrapper.
        throw e.InnerException != null ? e.InnerException : e;
      }
    }

    /// <summary>
    /// Maps each key of a JSON object onto node. Nested objects become child elements, and arrays
    /// become repeated child elements flagged as array items. Dates become /Date(ms)/ attributes,
    /// and any other value becomes an attribute holding IDVariant's string form.
    /// </summary>
    private void JSONtoXMLnode(Dictionary<String, object> jsonNode, XMLNode node)
    {
      foreach (String key in jsonNode.Keys)
      {
        object child = jsonNode[key];
        String childname = key.Replace("#", XMLDoc.JSON_HASHVALUE);
        childname = childname.Replace("+", XMLDoc.JSON_PLUSVALUE);
        childname = childname.Replace("@", XMLDoc.JSON_ATVALUE);
        childname = childname.Replace(".", XMLDoc.JSON_PERIODVALUE);
        childname = childname.Replace("$", XMLDoc.JSON_DOLLARVALUE);
        if (Char.IsDigit(key[0]))
        {
          String dig = key[0].ToString();
          // Every occurrence of the leading digit gets the marker, so key 1a1 becomes
          // JSON_DIGITVALUE + "1a" + JSON_DIGITVALUE + "1"; decoding deletes every marker and
          // gives 1a1 back.
          childname = childname.Replace(dig, XMLDoc.JSON_DIGITVALUE + dig);
        }

        if (child is Dictionary<String, object>)
        {
          XMLNode child_node = node.AddNewElement(childname);
          JSONtoXMLnode((Dictionary<String, object>)child, child_node);
        } else if (child is object[])
        {
          // Object items in an array become marked elements. Scalar items become marked text
          // elements under the same name, and an empty array adds nothing.
          foreach (Object item in (object[])child)
          {
            if (item is Dictionary<String, object>)
            {
              XMLNode child_node = node.AddNewElement(childname);
              JSONtoXMLnode((Dictionary<String, object>)item, child_node);
              child_node.set_IsArrayChild(true);
            } else
              node.AddTextNode(childname, IDVariant.convertObject(item).stringValue()).set_IsArrayChild(true);
          }
        } else if (child is DateTime)
        {
          node.SetAttribute(childname, SerializeJsonDate((DateTime)child));
        } else
        {
          node.SetAttribute(childname, IDVariant.convertObject(child).stringValue());
        }
      }
    }

    /// <summary>
    /// Milliseconds since the Unix epoch, truncated by integer division; ToUniversalTime treats an
    /// Unspecified DateTime as local. Example: 1970-01-01 00:00:01 UTC gives /Date(1000)/.
    /// </summary>
    public static String SerializeJsonDate(DateTime dt)
    {
      return @"/Date(" + ((dt.ToUniversalTime().Ticks - UNIX_EPOCH.Ticks) / TimeSpan.TicksPerMillisecond) + @")/";
    }

    /// <summary>
    /// Reads the text from the seventh character up to the first ')' as milliseconds, so it expects
    /// the /Date(n)/ shape written above, and anything else there makes long.Parse throw. Example:
    /// /Date(1000)/ is one second past the epoch in UTC, returned as local time.
    /// </summary>
    public static DateTime DeserializeJsonDate(string dt)
    {
      long ticks = long.Parse(dt.Substring(6, dt.IndexOf(")") - 6));
      return new DateTime(ticks * TimeSpan.TicksPerMillisecond + UNIX_EPOCH.Ticks, DateTimeKind.Utc).ToLocalTime();
    }

    /// <summary>
    /// Decides whether text may be written to JSON unquoted: an optional minus, digits and at most
    /// one inner point, with no leading zero except 0 itself or before a point. It rejects more
    /// than 15 characters, a trailing point and a decimal ending in 0, so those stay strings.
    /// Examples: 12, -0.5 and 3.25 pass, while 007, 1.50, -.5, 1e5 and a 16-digit number fail.
    /// </summary>
    public static bool isJSONnumber(String str)
    {
      if (str == null || str.Length == 0)
        return false;

      // Too long for double?
      if (str.Length > 15)
        return false; // leave it as a String

      // Start of number?
      char ch = str[0];
      if (!Char.IsDigit(ch) && ch != '-')
        return false;

      // Just a 0?
      if (str.Equals("0"))
        return true;

      // Standalone -?
      if (str.Equals("-"))
        return false;

      // Initial zero followed by more? (and not a decimal)
      if (str.Length > 2 && ch == '-' && str[1] == '0' && str[2] != '.')
        return false;
      if (str.Length > 1 && ch == '-' && str[1] == '.')
        return false;
      if (str.Length > 1 && ch == '0' && str[1] != '.')
        return false;

      // End of number?
      if (str[str.Length - 1] == '.')
        return false;

      bool decimalSeen = false;
      // Starts at index 1 because the first character was already checked as a digit or minus.
      for (int i = 1; i < str.Length; ++i)
      {
        ch = str[i];
        if (!Char.IsDigit(ch))
        {
          if (ch == '.')
          {
            if (!decimalSeen)
              decimalSeen = true;
            else
              return false;
          } else
            return false;
        }
      }

      // Trailing zero of a decimal: leave it as a String
      if (decimalSeen && str.Length > 0 && str[str.Length - 1] == '0')
        return false;

      return true;
    }
  }
}
