/*
 * Extension methods that read and write element text and attributes of an XmlNode by name or
 * XPath, with typed readers that fall back to a default when a value is absent. The writers follow
 * one pattern: find the first match of name relative to the node, create it under the node when
 * missing, then overwrite its text. The nullable writers instead remove the element when the value
 * is empty, and reinsert a fresh one at a position given by an XPath anchor. The Modify methods
 * write the same way but fill an ItemLog with the old and new text and let FillType classify the
 * change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Globalization;

namespace Kit.Helpers
{
    public static class SystemXmlNodeExtensionMethods
    {
        #region RemoveAttributes

        public static void RemoveAttribute(this XmlDocument input, string name)
        {
            foreach (XmlNode item in input.SelectNodes("//*[@{0}]".ApplyFormat(name)))
            {
                item.Attributes.Remove(item.Attributes[name]);
            }
        }
        #endregion

        /// <summary>
        /// Used only by the GetValueDouble_ readers, so their parsing does not follow the server
        /// culture: with NumberStyles.Any, "1,234.5" reads as 1234.5.
        /// </summary>
        private static readonly CultureInfo _englishCulture = new CultureInfo("en-US");

        #region MethodsSet

        /// <summary>
        /// name serves as an XPath for the lookup and as the element name when nothing matches, so
        /// creation needs a plain element name. input must be a node inside a document, not the
        /// document itself, whose OwnerDocument is null. Only the first match is written, and a new
        /// element is appended after the existing children.
        /// </summary>
        public static XmlNode SetElementValue(this XmlNode input, string name, string value)
        {
            XmlNode xmlNode = input.SelectSingleNode(name);

            if (xmlNode == null)
            {
                xmlNode = input.OwnerDocument.CreateElement(name);
                input.AppendChild(xmlNode);
            }

            xmlNode.InnerText = value;

            return xmlNode;
        }

        public static XmlNode SetElementValue(this XmlNode input, string name, DateTime value)
        {
            XmlNode xmlNode = input.SelectSingleNode(name);

            if (xmlNode == null)
            {
                xmlNode = input.OwnerDocument.CreateElement(name);
                input.AppendChild(xmlNode);
            }

            // Round-trip mode keeps the DateTimeKind: UTC values end in Z, Local values carry
            // their offset, and Unspecified values carry neither. GetValueDateTime reads the text
            // back in the same mode.
            xmlNode.InnerText = XmlConvert.ToString(value, XmlDateTimeSerializationMode.RoundtripKind);

            return xmlNode;
        }

        public static XmlNode SetElement(this XmlNode input, string name, object value)
        {
            XmlNode xmlNode = input.SelectSingleNode(name);

            if (xmlNode == null)
            {
                xmlNode = input.OwnerDocument.CreateElement(name);
                input.AppendChild(xmlNode);
            }

            // value must not be null. ToString follows the current culture, so numbers written
            // here can differ between servers, unlike the decimal overload, which forces the
            // invariant culture.
            xmlNode.InnerText = value.ToString();

            return xmlNode;
        }

        public static XmlNode SetElementCDataValue(this XmlNode input, string name, string value)
        {
            XmlNode xmlNode = input.SelectSingleNode(name);

            // When the element is missing, a new element gets a single CDATA child, and that CDATA
            // node receives the text and is returned. An existing match is written through
            // InnerText on the matched node itself.
            if (xmlNode == null)
            {
                var node = input.OwnerDocument.CreateElement(name);
                xmlNode = input.OwnerDocument.CreateNode(XmlNodeType.CDATA, name, null);
                node.AppendChild(xmlNode);
                input.AppendChild(node);
            }

            xmlNode.InnerText = value;

            return xmlNode;
        }
        #endregion

        #region MethodsSetNullable

        #region SetElementValue
        public static XmlNode SetElementValue(this XmlNode input, string name, decimal value)
        {
            // Invariant formatting keeps a dot as the decimal separator, so 1234.5m is stored as
            // "1234.5" whatever the current culture.
            return input.SetElementValue(name, value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        public static XmlNode SetElementValue(this XmlNode input, string name, decimal? value, string elementsAfterPostion)
        {
            // A null value removes the element instead of writing it, while 0m is written as "0".
            if (value.HasValue)
            {
                return input.SetElementNullableValue(name, elementsAfterPostion, value.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            else
            {
                return input.SetElementNullableValue(name, null);
            }
        }

        public static XmlNode SetElementValue(this XmlNode input, string name, int? value, string elementsAfterPostion)
        {
            // Zero is treated like null here: 0 removes the element and returns null, while 7
            // inserts "7" after the last node matched by elementsAfterPostion.
            if (value.HasValue && (value != 0))
            {
                return input.SetElementNullableValue(name, elementsAfterPostion, value.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            else
            {
                return input.SetElementNullableValue(name, null);
            }
        }
        #endregion

        /// <summary>
        /// Получити останній елемент який знаходиться перед позицією
        /// </summary>
        /// <param name="root">Кореневий елемент</param>
        /// <param name="elementsAfterPostion">XPath вираз для поточного елемента</param>
        private static XmlNode GetElementAfterInsert(XmlNode root, string elementsAfterPostion)
        {
            if (!elementsAfterPostion.IsNullOrEmpty())
            {
                XmlNodeList xmlNodeList = root.SelectNodes(elementsAfterPostion);

                // Document order decides, so the last match becomes the anchor. The matches must
                // be direct children of root, because the caller passes the anchor to InsertAfter.
                // An empty XPath or no match yields null, and the caller then inserts at the
                // front.
                return xmlNodeList.Cast<XmlNode>().LastOrDefault();
            }

            return null;
        }

        public static XmlNode SetElementNullableValue(this XmlNode input, string name, string value)
        {
            // An empty anchor XPath means the new element always becomes the first child of input.
            return input.SetElementNullableValue(name, "", value);
        }

        public static XmlNode SetElementNullableValue(this XmlNode input, string name, string elementsAfterPostion, string value)
        {
            // The existing first match is removed before the anchor is searched, so an element
            // that was its own anchor no longer counts, and the rewritten element loses any
            // attributes and children it had. With children a, b, c, name x and anchor "a|b", the
            // result is a, b, x, c.
            if (!value.IsNullOrEmpty())
            {
                XmlNode xmlNode = input.SelectSingleNode(name);

                if (xmlNode != null)
                {
                    input.RemoveChild(xmlNode);
                }

                xmlNode = input.OwnerDocument.CreateElement(name);

                XmlNode elementAfter = GetElementAfterInsert(input, elementsAfterPostion);

                // With no anchor, insertion goes before the first child. On a node without
                // children, InsertBefore with a null reference appends, so the element still ends
                // up first.
                if (elementAfter == null)
                    input.InsertBefore(xmlNode, input.FirstChild);
                else
                    input.InsertAfter(xmlNode, elementAfter);

                xmlNode.InnerText = value;

                return xmlNode;
            }
            else
            {
                // A null or empty value removes only the first match, so duplicates stay, and the
                // method returns null.
                XmlNode xmlNode = input.SelectSingleNode(name);
                if (xmlNode != null)
                    input.RemoveChild(xmlNode);

                return null;
            }            
        }

        public static XmlNode CreateElement(this XmlNode input, string name)
        {
            // Always appends a new element, even when one with that name already exists. input
            // must sit inside a document, so calls on an XmlDocument use the overload below.
            return input.CreateElement(input.OwnerDocument, name);
        }

        public static XmlNode CreateElement(this XmlNode input, XmlDocument xmlDocument, string name)
        {
            // The element is created by xmlDocument, which must be the document that input belongs
            // to, or input itself; otherwise AppendChild throws ArgumentException.
            XmlElement xmlElement = xmlDocument.CreateElement(name);
            input.AppendChild(xmlElement);

            return xmlElement;
        }

        public static XmlAttribute CreateAttributeValue(this XmlNode input, string name, string value)
        {
            // Overwrites an existing attribute of that name rather than adding a second one. input
            // must be an element, since Attributes is null on other node types.
            XmlAttribute attribute = input.Attributes[name];

            if (attribute == null)
            {
                attribute = input.OwnerDocument.CreateAttribute(name);
                input.Attributes.Append(attribute);
            }

            attribute.InnerText = value;

            return attribute;
        }
        #endregion

        #region MethodsAttibuteSet

        public static bool HasAttribute(this XmlNode input, string name)
        {
            return input.Attributes[name] != null;
        }

        public static void SetAttribute(this XmlNode input, string name, object value)
        {
            // Through an XmlNode this extension is used. On a variable typed XmlElement with a
            // string value, the compiler picks XmlElement.SetAttribute instead. value must not be
            // null.
            XmlAttribute attribute = input.Attributes[name];

            if (attribute == null)
            {
                attribute = input.OwnerDocument.CreateAttribute(name);
                input.Attributes.Append(attribute);
            }

            attribute.InnerText = value.ToString();
        }

        public static void SetAttributeNullable(this XmlNode input, string name, string value)
        {
            // Whitespace counts as empty, so "  " removes the attribute rather than storing
            // blanks. The call resolves to the extension RemoveAttribute below, because input is
            // typed XmlNode.
            if (string.IsNullOrWhiteSpace(value))
            {
                input.RemoveAttribute(name);
            }
            else
            {
                input.SetAttribute(name, value);
            }
        }

        public static void RemoveAttribute(this XmlNode input, string name)
        {
            // Returns quietly when there is nothing to remove. The cast to XmlElement is reached
            // only after an attribute of that name was found.
            if (input.Attributes == null || input.Attributes.Count == 0)
                return;

            var attribute = input.Attributes[name];

            if (attribute == null)
                return;

            ((XmlElement)input).RemoveAttribute(name);
        }

        public static void SetAttributeValue(this XmlNode input, string name, string value)
        {
            XmlAttribute attribute = input.Attributes[name];

            if (attribute == null)
            {
                attribute = input.OwnerDocument.CreateAttribute(name);
                input.Attributes.Append(attribute);
            }

            attribute.InnerText = value;
        }

        public static void SetAttributeValue(this XmlNode input, string name, Guid? value)
        {
            XmlAttribute attribute = input.Attributes[name];

            if (attribute == null)
            {
                attribute = input.OwnerDocument.CreateAttribute(name);
                input.Attributes.Append(attribute);
            }

            attribute.InnerText = value.ToStringOrEmpty();

        }
        #endregion

        #region MethodsAttributeGet

        public static string GetValueAttribute(this XmlNode input, string name)
        {
            return input.GetValueAttribute(name, string.Empty);
        }

        public static string GetValueAttribute(this XmlNode input, string name, string empty)
        {
            XmlAttribute xmlAttribute = null;

            // A null input or a missing attribute returns the caller's fallback. An attribute that
            // exists with empty text returns "", not the fallback.
            if (input == null)
                return empty;
            
            xmlAttribute = input.Attributes[name];

            if (xmlAttribute != null)
                return xmlAttribute.InnerText;

            return empty;
        }

        public static string GetValueAttribute(this XmlNode input, string name, string empty, XmlNamespaceManager namespaces)
        {
            XmlNode xmlAttribute = null;

            if (input == null)
                return empty;

            // Here name is an XPath evaluated with the namespace manager, not a bare attribute
            // name, so a prefixed attribute needs the @ form, such as "@p:id". The XPath can
            // select an element as well.
            xmlAttribute = input.SelectSingleNode(name, namespaces);

            if (xmlAttribute != null)
                return xmlAttribute.InnerText;

            return empty;
        }

        public static string GetValue(this XmlNode input, string name)
        {
            return input.GetValue(name, string.Empty);
        }

        public static DateTime GetValueDateTime(this XmlNode input, string name)
        {
            // Unlike the TryParse-based readers below, a missing or empty element reaches
            // XmlConvert as "" and throws FormatException.
            return XmlConvert.ToDateTime(input.GetValue(name, string.Empty), XmlDateTimeSerializationMode.RoundtripKind);
        }

        public static string GetValue(this XmlNode input, string name, string empty)
        {
            // name is an XPath from input, and only the first match is read. InnerText joins all
            // descendant text. An element that exists but is empty returns "" rather than the
            // fallback.
            XmlNode xmlNode = input.SelectSingleNode(name);

            if (xmlNode == null)
                return empty;

            return xmlNode.InnerText;
        }

        public static string GetValue(this XmlNode input, string name, XmlNamespaceManager namespaces)
        {
            return input.GetValue(name, string.Empty, namespaces);
        }

        public static string GetValue(this XmlNode input, string name, string empty, XmlNamespaceManager namespaces)
        {
            XmlNode xmlNode = input.SelectSingleNode(name, namespaces);

            if (xmlNode == null)
                return empty;

            return xmlNode.InnerText;
        }

        public static string GetValueCData(this XmlNode input, string name)
        {
            return input.GetValueCData(name, string.Empty);
        }

        public static string GetValueCData(this XmlNode input, string name, string empty)
        {
            XmlNode xmlNode = input.SelectSingleNode(name);

            if (xmlNode == null)
                return empty;

            // A CDATA section is expected as the element's first child, so its text is returned.
            // Only that child is read, so text before or after it is ignored. An element with no
            // children falls back to its own InnerText.
            if (xmlNode.FirstChild == null)
                return xmlNode.InnerText;

            return xmlNode.FirstChild.InnerText;
        }

        public static DateTime? GetValueDate(this XmlNode input, string name)
        {
            // These typed readers pass "" for a missing element, so the TryParse helpers parse
            // absence exactly like an empty element.
            return input.GetValue(name, string.Empty).TryParseToDateXMLNullable();
        }

        public static DateTime GetValueDate(this XmlNode input, string name, DateTime empty)
        {
            return input.GetValue(name, string.Empty).TryParseToDateXMLNullable(empty);
        }

        public static short GetValueShort(this XmlNode input, string name)
        {
            return input.GetValue(name, string.Empty).TryParseToShort();
        }

        public static bool GetValueBool(this XmlNode input, string name)
        {
            return input.GetValue(name, string.Empty).TryParseToBool();
        }

        public static bool GetValueBool(this XmlNode input, string name, bool empty)
        {
            return input.GetValue(name, string.Empty).TryParseToBool(empty);
        }

        public static int? GetValueInt32Nulable(this XmlNode input, string name)
        {
            return input.GetValue(name, string.Empty).TryParseToInt32Nulable();
        }

        public static int GetValueInt32(this XmlNode input, string name)
        {
            return input.GetValue(name, string.Empty).TryParseToInt32();
        }

        public static int GetValueInt32(this XmlNode input, string name, int empty)
        {
            return input.GetValue(name, string.Empty).TryParseToInt32(empty);
        }

        public static byte GetValueByte(this XmlNode input, string name, byte empty)
        {
            return input.GetValue(name, string.Empty).TryParseToByte(empty);
        }

        public static decimal? GetValueDecimal(this XmlNode input, string name)
        {
            return input.GetValue(name, string.Empty).TryParseToDecimalNulable();
        }

        public static decimal GetValueDecimal(this XmlNode input, string name, decimal empty)
        {
            return input.GetValue(name, string.Empty).TryParseToDecimal(empty);
        }

        public static Guid GetValueGuid(this XmlNode input, string name, Guid empty)
        {
            return input.GetValue(name, string.Empty).TryParseToGuid(empty);
        }

        public static Guid GetValueGuid(this XmlNode input, string name)
        {
            return input.GetValue(name, string.Empty).TryParseToGuid();
        }

        public static Guid? GetValueGuidNullable(this XmlNode input, string name)
        {
            return input.GetValue(name, string.Empty).TryParseToGuidNulable();
        }

        public static Guid GetValueAttributeGuid(this XmlNode input, string name)
        {
            // A null result from the nullable overload becomes Guid.Empty.
            return input.GetValueAttributeGuid(name, default(Guid?)) ?? Guid.Empty;
        }

        public static Guid? GetValueAttributeGuid(this XmlNode input, string name, Guid? empty)
        {
            return input.GetValueAttribute(name, string.Empty).TryParseToGuidNulable(empty);
        }

        public static Guid? GetValueAttributeGuid(this XmlNode input, string name, XmlNamespaceManager namespaces, Guid? empty)
        {
            return input.GetValueAttribute(name, string.Empty, namespaces).TryParseToGuidNulable(empty);
        }

        public static int GetValueAttributeInt32(this XmlNode input, string name)
        {
            return input.GetValueAttribute(name, string.Empty).TryParseToInt32();
        }

        public static int? GetValueAttributeInt32Nullable(this XmlNode input, string name)
        {
            return input.GetValueAttribute(name, string.Empty).TryParseToInt32Nulable();
        }

        public static double GetValueAttributeDouble(this XmlNode input, string name)
        {
            return input.GetValueAttributeDouble(name, 0);
        }

        public static double GetValueAttributeDouble(this XmlNode input, string name, double @default)
        {
            return input.GetValueAttribute(name, string.Empty).TryParseToDouble(@default);
        }

        public static double? GetValueAttributeDoubleNullable(this XmlNode input, string name)
        {
            return input.GetValueAttribute(name, string.Empty).TryParseToDoubleNulable();
        }

        public static long GetValueAttributeInt64(this XmlNode input, string name)
        {
            return input.GetValueAttribute(name, string.Empty).TryParseToInt64();
        }

        public static long? GetValueAttributeInt64Nullable(this XmlNode input, string name)
        {
            return input.GetValueAttribute(name, string.Empty).TryParseToInt64Nulable();
        }
        public static ulong GetValueAttributeUInt64(this XmlNode input, string name)
        {
            return input.GetValueAttribute(name, string.Empty).TryParseToUInt64();
        }

        public static ulong? GetValueAttributeUInt64Nullable(this XmlNode input, string name)
        {
            return input.GetValueAttribute(name, string.Empty).TryParseToUInt64Nulable();
        }

        public static bool GetValueAttributeBool(this XmlNode input, string name)
        {
            return input.GetValueAttribute(name, string.Empty).TryParseToBool();
        }

        public static bool GetValueAttributeBool(this XmlNode input, string name, bool empty)
        {
            return input.GetValueAttribute(name, string.Empty).TryParseToBool(empty);
        }
        #endregion

        #region MethodsAttributeGetExt

        #region String
        public static string ToStringXMLShema(this DateTime dt)
        {
            // Fixed pattern with no fractional seconds or offset, so the DateTimeKind is lost,
            // unlike the round-trip format SetElementValue uses for DateTime.
            return dt.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
        }

        public static string ToStringXMLShema(this DateTime? dt)
        {
            if (!dt.HasValue)
                return string.Empty;

            return dt.Value.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
        }

        public static string ToStringSoutXML(this DateTime dt)
        {
            // Date only; the time of day is dropped.
            return dt.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        public static string ToStringSoutXML(this DateTime? dt)
        {
            if (!dt.HasValue)
                return string.Empty;

            return dt.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }
        #endregion

        public static double GetValueDouble_(this XmlNode input, string name)
        {
            double ret;

            // A missing element gives "" through GetValue, which fails to parse, so absence and
            // unparsable text both return double.MinValue rather than 0. Callers must test for
            // that sentinel.
            if (double.TryParse(input.GetValue(name), NumberStyles.Any, _englishCulture.NumberFormat, out ret)) return ret;

            return Double.MinValue;
        }

        public static double GetValueDouble_(this XmlNode input)
        {
            double ret;

            if (double.TryParse(input.InnerText, NumberStyles.Any, _englishCulture.NumberFormat, out ret)) return ret;

            return Double.MinValue;
        }
        #endregion

        #region ForEach
        /// <summary>
        /// RU: Перебирает все элементы коллекции и выполняет действие
        /// </summary>
        /// <param name="nodeList">Коллекция элементов</param>
        /// <param name="action">Действие</param>
        public static void ForEach(this XmlNodeList nodeList, Action<XmlNode> action)
        {
            foreach (XmlNode item in nodeList)
            {
                action(item);
            }
        }

        public static IEnumerable<XmlNode> ToList<TResult>(this XmlNodeList nodeList)
        {
            List<XmlNode> list = new List<XmlNode>();

            foreach (XmlNode item in nodeList)
            {
                list.Add(item);
            }

            return list;
        }

        public static IEnumerable<TResult> Select<TResult>(this XmlNodeList nodeList, Func<XmlNode, TResult> action)
        {
            // Unlike LINQ Select, this runs eagerly: action is called once per node right away,
            // and the results are kept in a list.
            List<TResult> list = new List<TResult>();

            foreach (XmlNode item in nodeList)
            {
                list.Add(action(item));
            }

            return list;
        }
        #endregion

        #region Extension
        public static XmlNode GetOrRestoreByPath(this XmlNode xmlNodeRoot, string path)
        {
            // The full path is tried first. A leading slash makes this lookup absolute from the
            // document root, while the walk below always starts at xmlNodeRoot.
            XmlNode xmlNode = xmlNodeRoot.SelectSingleNode(path);

            if (xmlNode != null)
            {
                return xmlNode;
            }
            else
            {
                // Each segment is both an XPath step and the name of an element to create, so
                // predicates or attributes in the path work only when the whole path already
                // matches. With only a under the root, "/a/b/c" finds a, creates b under it and c
                // under b, and returns c.
                string[] arrPath = path.Trim('/').Split('/');

                XmlNode parentXmlNodeRoot = xmlNodeRoot;

                foreach (string item in arrPath)
                {                    
                    XmlNode tempXmlNodeRoot = parentXmlNodeRoot.SelectSingleNode(item);

                    if (tempXmlNodeRoot == null)
                    {
                        // OwnerDocument is null when xmlNodeRoot is the document itself, so the
                        // root is then cast to XmlDocument to create elements.
                        tempXmlNodeRoot = parentXmlNodeRoot.AppendChild((xmlNodeRoot.OwnerDocument ?? (XmlDocument)xmlNodeRoot).CreateElement(item));
                    }

                    parentXmlNodeRoot = tempXmlNodeRoot;
                }              
                    
                return parentXmlNodeRoot;
            }            
        }

        public static XmlNode RemoveAllEx(this XmlNode xmlNode)
        {
            // RemoveAll clears the children and, on an element, its attributes. Returning the node
            // allows chaining.
            xmlNode.RemoveAll();
            return xmlNode;
        }

        public static ItemLog ModifyAttribute(this XmlNode input, ItemLog itemLog, string name, object value)
        {
            // Without a log, a new one is made with an empty object id and type. A null value
            // becomes "", and the attribute is then written as empty, not removed.
            itemLog = itemLog ?? new ItemLog(string.Empty, string.Empty, name: name);

            itemLog.ValueNew = value?.ToString() ?? string.Empty;

            XmlAttribute attribute = input.Attributes[name];

            // ValueOld is read only from an existing attribute. When the attribute is created,
            // ValueOld keeps whatever the passed log held, which is null for a new log. Absent
            // attribute and value 5 gives Create; an existing "5" and a null value gives Delete,
            // with the attribute left empty.
            if (attribute == null)
            {
                attribute = input.OwnerDocument.CreateAttribute(name);
                input.Attributes.Append(attribute);
            }
            else
            {
                itemLog.ValueOld = attribute.InnerText;
            }

            attribute.InnerText = itemLog.ValueNew;

            return itemLog.FillType();
        }

        public static ItemLog ModifyElement(this XmlNode input, ItemLog itemLog, string name, object value)
        {
            itemLog = itemLog ?? new ItemLog(string.Empty, string.Empty, name: name);

            itemLog.ValueNew = value?.ToString() ?? string.Empty;

            XmlNode xmlNode = input.SelectSingleNode(name);

            // The old value is the matched element's full InnerText. Overwriting replaces any
            // child elements with one text node, so nested content is lost and the log shows it
            // only as old text.
            if (xmlNode == null)
            {
                xmlNode = input.OwnerDocument.CreateElement(name);
                input.AppendChild(xmlNode);
            }
            else
            {
                itemLog.ValueOld = xmlNode.InnerText;
            }

            xmlNode.InnerText = itemLog.ValueNew;

            return itemLog.FillType();
        }

        public static ItemLog ModifyElementCData(this XmlNode input, ItemLog itemLog, string name, string value)
        {
            itemLog = itemLog ?? new ItemLog(string.Empty, string.Empty, name: name);

            itemLog.ValueNew = value?.ToString() ?? string.Empty;

            XmlNode xmlNode = input.SelectSingleNode(name);

            if (xmlNode == null)
            {                
                var node = input.OwnerDocument.CreateElement(name);
                xmlNode = input.OwnerDocument.CreateNode(XmlNodeType.CDATA, name, null);
                node.AppendChild(xmlNode);
                input.AppendChild(node);
            }
            else
            {
                // For an existing element, the old value is read through GetValueCData (the first
                // child's text), while the new value is written through InnerText of the matched
                // element itself.
                itemLog.ValueOld = input.GetValueCData(name);
            }            

            xmlNode.InnerText = itemLog.ValueNew;

            return itemLog.FillType();
        }
        #endregion        
    }
}
