/*
 * Merges several reference XML files into one document with an XML declaration and a single
 * reference root, copying each file's top-level table elements in filename order so the parser
 * sees one reference element holding every table.
 */
using System.Xml;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class ReferenceMerger : MonoBehaviour
    {
        const string ROOT_NODE_NAME = "reference";
        const string TABLE_NODE_NAME = "table";

        public static XmlDocument Merge(string[] filenames)
        {
            XmlNode rootNode;
            XmlDocument outputXmlDocument = CreateOutputXML(out rootNode);

            foreach (var fn in filenames)
                AppendTables(fn, outputXmlDocument, rootNode);

            return outputXmlDocument;
        }

        private static XmlDocument CreateOutputXML(out XmlNode rootNode)
        {
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "UTF-8", null));
            rootNode = doc.CreateElement(ROOT_NODE_NAME);
            doc.AppendChild(rootNode);

            return doc;
        }

        private static void AppendTables(string fromConfig, XmlDocument toDoc, XmlNode toNode)
        {
            XmlDocument refXmlFile = XmlUtils.Load(fromConfig);
            
            // Only table elements directly under each file's reference root are copied, deep with
            // their records; a file whose root has another name yields null here and throws on the
            // next line.
            XmlNode rootNode = refXmlFile.SelectSingleNode(ROOT_NODE_NAME);            
            XmlNodeList tablesNodes = rootNode.SelectNodes(TABLE_NODE_NAME);

            foreach(XmlNode tableNode in tablesNodes)
                toNode.AppendChild(toDoc.ImportNode(tableNode, true));            
        }
    }
}
