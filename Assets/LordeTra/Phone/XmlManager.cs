/*
 * Wraps Mono.Xml.SecurityParser: LoadXml passes its argument to the parser and returns the parsed
 * root as a SecurityElement.
 */
using System.Security;
using Mono.Xml;
using UnityEngine;

namespace LordeTra.Phone
{
    public class XmlManager
    {
        private XmlManager m_Me;
        /// <summary>
        /// Creates an XmlManager on first access and returns that same one from this instance
        /// afterwards.
        /// </summary>
        public XmlManager me
        {
            get
            {
                if (m_Me == null)
                {
                    m_Me = new XmlManager();
                }
                return m_Me;
            }
        }

        /// <summary>
        /// 用android的`Mono.Xml.SecurityParser`加载解析xml语言，
        /// 然后返回一个`SecurityElement`
        /// </summary>
        /// <param name="path"></param>
        public SecurityElement LoadXml(string path)
        {
            SecurityParser parser = new SecurityParser();
            //加载XML文档
            parser.LoadXml(path);
            return parser.ToXml();
        }

    }
}
