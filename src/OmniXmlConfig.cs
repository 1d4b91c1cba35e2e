/*
 * Reads or sets the text of one element in an XML file chosen by an XPath expression, loading the
 * file on each call.
 */
using System.IO;
using System.Xml;

namespace OmniConfigCs
{
    public class OmniXmlConfig
    {
        private OmniFileAttributes omniFileAttributes = new OmniFileAttributes();

        /// <summary>
        /// A missing file, a root without xmlns, no matching node or any load error all give null.
        /// </summary>
        public string GetXmlElementValue(string XmlFile, string xPathExpression)
        {
            if (File.Exists(XmlFile))
            {
                
                try
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(XmlFile);
                    XmlNamespaceManager xmlNamespaceManager = GetXmlNamespaceManager(xmlDoc);
                    return xmlDoc.SelectSingleNode(xPathExpression, xmlNamespaceManager).InnerText;
                }
                catch
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Does nothing for a missing file. It has no catch, so a failed lookup throws before the
        /// file is saved.
        /// </summary>
        public void SetXmlElementValue(string XmlFile, string xPathExpression, string Value)
        {
            XmlDocument xmlDoc = new XmlDocument();
            if (File.Exists(XmlFile))
            {
                xmlDoc.Load(XmlFile);
                XmlNamespaceManager xmlNamespaceManager = GetXmlNamespaceManager(xmlDoc);
                xmlDoc.SelectSingleNode(xPathExpression, xmlNamespaceManager).InnerText = Value;
                omniFileAttributes.RemoveReadOnlyAttributes(XmlFile);
                xmlDoc.Save(XmlFile);
            }
        }

        private XmlNamespaceManager GetXmlNamespaceManager(XmlDocument xmlDoc)
        {
            // The root's default namespace is bound to the prefix ns, so expressions must name
            // elements as ns:Name, e.g. /ns:Project/ns:Version.
            string xmlns = xmlDoc.DocumentElement.SelectSingleNode(".").Attributes["xmlns"].Value;
            XmlNamespaceManager xmlNamespaceManager = new XmlNamespaceManager(new NameTable());
            xmlNamespaceManager.AddNamespace("ns", xmlns);
            return xmlNamespaceManager;
        }
        
    }
}
