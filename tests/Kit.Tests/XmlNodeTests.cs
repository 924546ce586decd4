/*
 * Checks the XmlNode extension helpers against small in-memory documents built by Root. The areas
 * covered are typed setters and getters, nullable writers that delete on empty values and place
 * new nodes after an anchor, CDATA elements, Modify calls that return change logs, and path
 * restoration. Values are written and read back through the same helpers, so each test shows the
 * text format the getters accept.
 */
using System.Globalization;
using System.Xml;
using Kit.Helpers;

namespace Kit.Tests;

public class XmlNodeTests
{
    private static XmlNode Root(string xml = "<Root/>")
    {
        var document = new XmlDocument();
        document.LoadXml(xml);
        return document.DocumentElement!;
    }

    [Fact]
    public void TypedValuesRoundTrip()
    {
        var root = Root();
        var id = Guid.NewGuid();
        var at = new DateTime(2026, 12, 15, 8, 30, 5, DateTimeKind.Utc);
        // ru-RU uses a comma as its decimal separator, so switching to it shows that numbers and
        // dates are written and parsed independently of the current culture. finally restores the
        // culture so other tests are unaffected.
        var previous = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("ru-RU");
        try
        {
            root.SetElementValue("Price", 1234.5m);
            root.SetElementValue("At", at);
            root.SetElement("Count", 7);
            root.SetElementValue("Flag", "true");
            root.SetElementValue("Id", id.ToString());
            root.SetAttribute("big", 5_000_000_000L);
            root.SetAttributeValue("key", (Guid?)id);
            root.SetAttribute("ratio", "0.25");

            // 1234.5m is stored with a point, not the ru-RU comma.
            Assert.Equal("1234.5", root.GetValue("Price"));
            Assert.Equal(1234.5m, root.GetValueDecimal("Price", 0));
            Assert.Equal(at, root.GetValueDate("At"));
            Assert.Equal(at, root.GetValueDateTime("At"));
            Assert.Equal(7, root.GetValueInt32("Count"));
            Assert.True(root.GetValueBool("Flag"));
            Assert.Equal(id, root.GetValueGuid("Id"));
            Assert.Equal(5_000_000_000L, root.GetValueAttributeInt64("big"));
            Assert.Equal(id, root.GetValueAttributeGuid("key"));
            Assert.Equal(0.25, root.GetValueAttributeDouble("ratio"));
        }
        finally
        {
            CultureInfo.CurrentCulture = previous;
        }

        // Missing nodes give null, the given default or Guid.Empty, but the non-nullable
        // GetValueDateTime throws FormatException.
        Assert.Null(root.GetValueInt32Nulable("Missing"));
        Assert.Equal(-1, root.GetValueInt32("Missing", -1));
        Assert.Null(root.GetValueDate("Missing"));
        Assert.Equal(Guid.Empty, root.GetValueAttributeGuid("missing"));
        var prefixed = new XmlDocument();
        prefixed.LoadXml($"<r xmlns:p=\"urn:p\" p:id=\"{id}\"/>");
        var namespaces = new XmlNamespaceManager(prefixed.NameTable);
        namespaces.AddNamespace("p", "urn:p");
        // A path starting with @, together with a namespace manager, reads a prefixed attribute.
        Assert.Equal(id, prefixed.DocumentElement!.GetValueAttributeGuid("@p:id", namespaces, null));
        Assert.Throws<FormatException>(() => root.GetValueDateTime("Missing"));
    }

    [Fact]
    public void NullableWritersRemoveOnEmptyAndInsertAfterTheAnchor()
    {
        var root = Root("<Root><a/><b/><c/></Root>");
        // The anchor a|b is an XPath union, and x lands after b, the last node it matches.
        root.SetElementNullableValue("x", "a|b", "1");
        Assert.Equal("a b x c", string.Join(" ", root.ChildNodes.Cast<XmlNode>().Select(n => n.Name)));

        // y goes after anchor c, while an empty anchor puts z first.
        root.SetElementValue("y", (int?)5, "c");
        root.SetElementValue("z", (decimal?)2.5m, "");
        Assert.Equal("z a b x c y", string.Join(" ", root.ChildNodes.Cast<XmlNode>().Select(n => n.Name)));
        Assert.Equal("2.5", root.GetValue("z"));

        // Writing 0 as a nullable int, an empty string or null removes the element and returns
        // null, which leaves a b c.
        Assert.Null(root.SetElementValue("y", (int?)0, "c"));
        Assert.Null(root.SetElementNullableValue("x", ""));
        root.SetElementValue("z", (decimal?)null, "");
        Assert.Equal("a b c", string.Join(" ", root.ChildNodes.Cast<XmlNode>().Select(n => n.Name)));

        // Whitespace counts as empty for attributes too, so the second call removes note.
        root.SetAttributeNullable("note", "text");
        root.SetAttributeNullable("note", "  ");
        Assert.False(root.HasAttribute("note"));
    }

    [Fact]
    public void CDataIsWrittenAndRead()
    {
        var root = Root();
        // The text is stored in a CDATA section without escaping and reads back unchanged. A
        // missing element yields the given fallback.
        root.SetElementCDataValue("Body", "<b>bold</b> & more");
        Assert.Contains("<![CDATA[<b>bold</b> & more]]>", root.OuterXml);
        Assert.Equal("<b>bold</b> & more", root.GetValueCData("Body"));
        Assert.Equal("fallback", root.GetValueCData("Missing", "fallback"));
    }

    [Fact]
    public void ModifyGivesCreateUpdateDeleteAndNone()
    {
        var root = Root();
        // A null log is accepted, and Type comes from the before and after values. The first write
        // is Create and the same value again is None. A new value is Update, carrying old and new
        // text and the passed log's title. Null is Delete.
        Assert.Equal(ItemLogTypes.Create, root.ModifyAttribute(null!, "size", 5).Type);
        Assert.Equal(ItemLogTypes.None, root.ModifyAttribute(null!, "size", 5).Type);
        var update = root.ModifyAttribute(new ItemLog("size", "Size"), "size", 6);
        Assert.Equal((ItemLogTypes.Update, "5", "6", "Size"), (update.Type, update.ValueOld, update.ValueNew, update.Title));
        Assert.Equal(ItemLogTypes.Delete, root.ModifyAttribute(null!, "size", null!).Type);
        // After the removal the call returns an empty string rather than its second argument.
        Assert.Equal("", root.GetValueAttribute("size", "absent"));

        // Elements and CDATA elements follow the same rules, with empty text counting as Delete.
        Assert.Equal(ItemLogTypes.Create, root.ModifyElement(null!, "Name", "a").Type);
        Assert.Equal(ItemLogTypes.Update, root.ModifyElement(null!, "Name", "b").Type);
        Assert.Equal(ItemLogTypes.Delete, root.ModifyElement(null!, "Name", "").Type);
        Assert.Equal(ItemLogTypes.Create, root.ModifyElementCData(null!, "Text", "t").Type);
        Assert.Equal(ItemLogTypes.Update, root.ModifyElementCData(null!, "Text", "u").Type);
    }

    [Fact]
    public void GetOrRestoreByPathCreatesTheMissingSteps()
    {
        var root = Root("<Root><a/></Root>");
        var document = root.OwnerDocument!;
        // The missing steps b and c are created under the existing a, and the last one is
        // returned. A second call finds that same node, and a relative path works from an element.
        var created = document.GetOrRestoreByPath("/Root/a/b/c");
        Assert.Equal("c", created.Name);
        Assert.Same(created, root.SelectSingleNode("a/b/c"));
        Assert.Same(created, document.GetOrRestoreByPath("/Root/a/b/c"));
        Assert.Equal("d", root.GetOrRestoreByPath("a/d").Name);
    }
}
