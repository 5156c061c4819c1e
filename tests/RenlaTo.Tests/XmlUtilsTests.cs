/*
 * Checks XmlUtils on temp files. One test edits a loaded document and compares the element tree
 * saved to disk. One builds a document from nothing and compares the exact saved text. One reads
 * values, attributes and DataSets from a fixed two-book sample.
 */
using System.Collections;
using System.Data;
using System.IO;
using System.Xml;
using RenlaTo;
using Xunit;

namespace RenlaTo.Tests
{
    /// <summary>
    /// XmlUtils on files
    /// </summary>
    public class XmlUtilsTests
    {
        /// <summary>
        /// Book 1 has a lang attribute and book 2 has none, which the attribute reads rely on.
        /// </summary>
        private static string NewFile()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "<shop><book id='1' lang='en'><title>A</title><price>10</price></book><book id='2'><title>B</title><price>20</price></book></shop>");
            return file;
        }

        /// <summary>
        /// Each edit is saved to the file
        /// </summary>
        [Fact]
        public void EditInPlace()
        {
            string file = NewFile();
            using (XmlUtils xml = new XmlUtils(file))
            {
                // Paths are XPath: [@id='1'] selects by attribute, [2] by position.
                xml.XmlNodeValueEdit("/shop/book[@id='1']/title", "A2");
                xml.XmlAttributeEdit("/shop/book[@id='1']", "lang", "zh");
                // Once book 2 loses its id, the next edit can only reach it by position, as
                // /shop/book[2].
                xml.XmlNodeAttributeDelete("/shop/book[@id='2']", "id");
                xml.XmlNodeDelete("/shop/book[2]/price");
                // Appends <cd> with a <name>C</name> child after the existing books.
                xml.XmlNodeInsertWidthChild("/shop", "cd", "name", "C");
                xml.AddNewAttribute("/shop", "owner", "me");
                // Five arguments add a child with one attribute and text, three add plain text.
                // Both append after existing children, giving name, year, label.
                xml.XmlElementInsert("/shop/cd", "year", "unit", "AD", "1999");
                xml.XmlElementInsert("/shop/cd", "label", "L");
                // This child is placed first under the root, ahead of the books, as the expected
                // XML shows.
                xml.AddNodeInRoot("first");
            }
            XmlDocument saved = new XmlDocument();
            saved.Load(file);
            // Only DocumentElement.OuterXml is compared, so the declaration and whitespace in the
            // file do not matter.
            Assert.Equal("<shop owner=\"me\"><first /><book id=\"1\" lang=\"zh\"><title>A2</title><price>10</price></book><book><title>B</title></book>"
                + "<cd><name>C</name><year unit=\"AD\">1999</year><label>L</label></cd></shop>", saved.DocumentElement.OuterXml);
        }

        /// <summary>
        /// A new document built in memory and saved
        /// </summary>
        [Fact]
        public void BuildNewDocument()
        {
            string file = Path.GetTempFileName();
            using (XmlUtils xml = new XmlUtils())
            {
                // The CreatNewNode calls below address '/root', so the root is created first.
                xml.CreateRootXmlDoc("root");
                xml.CreatNewNode("/root", "a");
                xml.CreatNewNode("/root", "b", "v");
                // The overloads differ by argument count: name-value pairs become attributes, and
                // an optional trailing value becomes inner text.
                xml.CreatNewNode("/root", "c", "k", "1");
                xml.CreatNewNode("/root", "d", "k", "1", "v");
                xml.CreatNewNode("/root", "e", "k", "1", "m", "2");
                xml.CreatNewNode("/root", "f", "k", "1", "m", "2", "v");
                xml.XmlSave(file);
            }
            // The exact file text is compared, so two-space indentation and a declaration without
            // encoding are expected. Only CRLF is normalised.
            Assert.Equal("<?xml version=\"1.0\"?>\n<root>\n  <a />\n  <b>v</b>\n  <c k=\"1\" />\n  <d k=\"1\">v</d>\n  <e k=\"1\" m=\"2\" />\n  <f k=\"1\" m=\"2\">v</f>\n</root>",
                File.ReadAllText(file).Replace("\r\n", "\n"));
        }

        /// <summary>
        /// The read methods
        /// </summary>
        [Fact]
        public void Read()
        {
            using (XmlUtils xml = new XmlUtils(NewFile()))
            {
                DataSet all = xml.GetXmlDataSet();
                Assert.Equal(2, all.Tables["book"].Rows.Count);
                // Returns the text of the first matching element, 'A' from book 1.
                Assert.Equal("A", xml.ReadXmlReturnNode("title"));
                DataSet book = xml.GetNodeDataSet("/shop/book[2]");
                Assert.Equal("20", book.Tables[0].Rows[0]["price"]);
                Assert.Equal("en", xml.GetXmlNodeAttribute("/shop/book[1]", "lang"));
                // A missing attribute reads as an empty string, not null.
                Assert.Equal("", xml.GetXmlNodeAttribute("/shop/book[2]", "lang"));
                // The node's whole inner text is returned, so title and price run together as
                // 'B20'.
                Assert.Equal("B20", xml.GetXmlNodeValue("/shop/book[@id='2']"));
                // The last argument caps the count: 5 lets both children through, 1 lets one.
                ArrayList values = xml.GetSubElementByAttribute("book", "id", "2", 5);
                Assert.Equal(new ArrayList { "B", "20" }, values);
                Assert.Single(xml.GetSubElementByAttribute("book", "id", "1", 1));
            }
            // With nothing loaded the DataSet has no tables.
            Assert.Empty(new XmlUtils().GetXmlDataSet().Tables);
        }
    }
}
