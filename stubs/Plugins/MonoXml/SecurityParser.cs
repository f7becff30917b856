// Stand-in for Mono's Mono.Xml.SecurityParser: XML text to a System.Security.SecurityElement tree.
using System.Collections;
using System.IO;
using System.Security;
using System.Xml;

namespace Mono.Xml
{
    /// <summary>
    /// LoadXml parses the text (with System.Xml) into SecurityElements; ToXml returns the root.
    /// As in Mono, attribute values and text are stored escaped, so SecurityElement.Attribute and
    /// Text give them back as written; an element's text is its last text run, and comments,
    /// processing instructions and whitespace between elements are dropped.
    /// </summary>
    public class SecurityParser
    {
        private SecurityElement root;

        public void LoadXml(string xml)
        {
            Load(new StringReader(xml));
        }

        /// <summary>
        /// Not in Mono's parser, which takes only a string; the project also passes a StreamReader.
        /// </summary>
        public void LoadXml(TextReader reader)
        {
            Load(reader);
        }

        public SecurityElement ToXml()
        {
            return root;
        }

        private void Load(TextReader input)
        {
            root = null;
            Stack stack = new Stack();
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Ignore;
            settings.IgnoreComments = true;
            settings.IgnoreProcessingInstructions = true;
            settings.IgnoreWhitespace = true;
            using (XmlReader reader = XmlReader.Create(input, settings))
            {
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            SecurityElement element = new SecurityElement(reader.Name);
                            if (reader.MoveToFirstAttribute())
                            {
                                do
                                {
                                    element.AddAttribute(reader.Name, SecurityElement.Escape(reader.Value));
                                }
                                while (reader.MoveToNextAttribute());
                                reader.MoveToElement();
                            }
                            if (root == null)
                            {
                                root = element;
                            }
                            else
                            {
                                ((SecurityElement)stack.Peek()).AddChild(element);
                            }
                            if (!reader.IsEmptyElement)
                            {
                                stack.Push(element);
                            }
                            break;
                        case XmlNodeType.EndElement:
                            stack.Pop();
                            break;
                        case XmlNodeType.Text:
                        case XmlNodeType.CDATA:
                        case XmlNodeType.SignificantWhitespace:
                            if (stack.Count > 0)
                            {
                                ((SecurityElement)stack.Peek()).Text = SecurityElement.Escape(reader.Value);
                            }
                            break;
                    }
                }
            }
        }
    }
}
