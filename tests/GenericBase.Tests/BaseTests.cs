/*
 * Exercises three small utilities with in-memory or temporary input. The transaction queue is
 * seeded through its constructor and then fed one more transaction. XmlSeeker answers XPath
 * queries that use its own fixed prefixes. XmlValidater loads a file only when the file validates
 * against a given schema. The file test works in a random temporary folder and deletes it at the
 * end.
 */
using GenericBase.BaseClasses;
using GenericBase.BaseClasses.Xml;
using GenericBase.Communication;
using Xunit;

namespace GenericBase.Tests
{
    /// <summary>The transaction queue, XmlSeeker's lookups and the schema check of XML files.</summary>
    public class BaseTests
    {
        [Fact]
        public void TransactionQueueTakesOnlyTransactionsInOrder()
        {
            var first = new HARTTransactionInfo(null, "1", "", 0);
            var second = new HARTTransactionInfo(null, "2", "", 1);
            // The queue is created holding its first transaction, and the second is enqueued after
            // it.
            var queue = new TransactionQueue(first);
            queue.Enqueue(second);

            // Enqueueing anything that is not a transaction, a string here, throws exactly
            // System.Exception. The rejected item does not disturb the first-in, first-out order
            // checked below.
            Assert.Throws<System.Exception>(() => queue.Enqueue("frame"));
            Assert.Same(first, queue.Dequeue());
            Assert.Same(second, queue.Dequeue());
        }

        [Fact]
        public void XmlSeekerMapsTheDocumentsNamespacesToItsPrefixes()
        {
            var seeker = new XmlSeeker(
                "<FDT xmlns=\"x-schema:DTMParameterSchema.xml\" xmlns:a=\"x-schema:FDTDataTypesSchema.xml\">" +
                "<DtmDevice a:tag=\"PT-1\"><BusInformation><SlaveAddress slaveAddress=\"3\"/></BusInformation></DtmDevice></FDT>");

            // The default namespace is queried with prefix x and the data-types namespace with
            // prefix fdt, even though the document declares that namespace as a. The queries do
            // not depend on the document's own prefixes.
            Assert.Equal("PT-1", seeker.SelectSingleNode("//x:FDT/x:DtmDevice/@fdt:tag").Value);
            Assert.Equal("3", seeker.SelectSingleNode("//x:FDT/x:DtmDevice/x:BusInformation/x:SlaveAddress/@slaveAddress").Value);
            // A path that matches nothing gives null rather than throwing.
            Assert.Null(seeker.SelectSingleNode("//x:FDT/x:DtmDevice/x:ExportedVariables"));
        }
    
        [Fact]
        public void XmlFileIsReadOnlyWhenItsSchemaHoldsIt()
        {
            string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName());
            System.IO.Directory.CreateDirectory(dir);
            string schema = System.IO.Path.Combine(dir, "s.xsd");
            string file = System.IO.Path.Combine(dir, "c.xml");
            // The schema requires an integer id attribute on the SDK root element.
            System.IO.File.WriteAllText(schema,
                "<xs:schema xmlns:xs=\"http://www.w3.org/2001/XMLSchema\"><xs:element name=\"SDK\">" +
                "<xs:complexType><xs:attribute name=\"id\" type=\"xs:int\" use=\"required\"/></xs:complexType></xs:element></xs:schema>");

            System.IO.File.WriteAllText(file, "<SDK id=\"4\"/>");
            // A file that validates is returned as a loaded document. A value the schema rejects
            // ('four' is not an int) and a file that does not exist both give null instead of an
            // exception.
            Assert.Equal("4", XmlValidater.FactoryReadXmlFile(file, schema).DocumentElement.GetAttribute("id"));
            System.IO.File.WriteAllText(file, "<SDK id=\"four\"/>");
            Assert.Null(XmlValidater.FactoryReadXmlFile(file, schema));
            Assert.Null(XmlValidater.FactoryReadXmlFile(System.IO.Path.Combine(dir, "missing.xml"), schema));
            System.IO.Directory.Delete(dir, true);
        }
    }
}
