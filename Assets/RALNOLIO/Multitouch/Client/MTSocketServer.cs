/*
 * Keeps one shared record of the touch server's protocol version and builds the XML requests that
 * the socket client sends. The client passes the server's first reply to ParserXml2ServerInfor,
 * which calls InitVersion to set protocolFormat and isOldVersion. The client then reads
 * isOldVersion to choose which requests to send, and GetRequestString reads protocolFormat to
 * decide whether it builds anything. Resolution and device info replies are read by scanning the
 * parsed document's top-level nodes for a matching name attribute and copying values into ref
 * arguments. Each request builder writes one compact invoke element and appends '\0' as the
 * message delimiter.
 */
using System;
using System.Xml;
using System.IO;

namespace RALNOLIO.Multitouch.Client
{
    /// <summary>
    /// Lazy singleton that holds the server version, picks the protocol format from it, and builds
    /// the outgoing XML requests.
    /// </summary>
    internal class MTSocketServer
    {
        //* Keep the server information here.  *//

        int _major;
        int _minor;
        int _release;
        int _build;
        string _buildDate = string.Empty;
        string fullVersion = string.Empty;
        /// <summary>
        /// Until a version reply is parsed, the format stays Format1. For Format1, GetRequestString
        /// and GetProtocolString both produce an empty string.
        /// </summary>
        internal SocketProtocolFormat protocolFormat = SocketProtocolFormat.Format1;
        /// <summary>
        /// The client reads this right after the version reply to decide whether to send the
        /// request and resolution messages. It stays false when no version node is found or its
        /// fields fail to parse.
        /// </summary>
        internal bool isOldVersion = false;

        string appExePath = string.Empty;
        int appProcessId = -1;

        /// <summary>
        /// The lazy creation has no lock; if two threads read Instance at the same moment, each
        /// could create an instance.
        /// </summary>
        private static MTSocketServer instance = null;
        /// <summary>
        /// The private constructor leaves Instance as the only way to get an object, so every
        /// caller shares one set of version and format fields.
        /// </summary>
        private MTSocketServer()
        {
            appExePath = string.Empty;
            appProcessId = -1;
        }

        public static MTSocketServer Instance
        {
            get
            {
                if ( instance == null )
                {
                    instance = new MTSocketServer();
                }
                return instance;
            }
        }

        internal void InitVersion(int major, int minor, int release, int build, string buildDate)
        {
            _major = major;
            _minor = minor;
            _release = release;
            _build = build;
            _buildDate = buildDate;
            // The text joins the parts as major.minor.build.release, with build placed before
            // release.
            fullVersion = _major + "." + _minor + "." + _build + "." + _release;

            // isOldVersion is reset before the check, so a later call with a newer version clears
            // an earlier old mark. On the old branch, however, protocolFormat keeps whatever value
            // it already had; for example, 2.0 followed by 1.8 leaves Format0x0102 with
            // isOldVersion true.
            isOldVersion = false;
            // The new format is used from version 1.9 on: 1.9 and 2.0 qualify, while 1.8 counts
            // as old.
            if (_major > 1 || (_major == 1 && _minor > 8))
            {
                protocolFormat = SocketProtocolFormat.Format0x0102;
            }
            else
            {
                isOldVersion = true;
            }
        }

        /// <summary>
        /// from XML to server infomation.
        /// </summary>
        internal bool ParserXml2ServerInfor(XmlDocument xml)
        {
            // Only the document's top-level children are checked, so the element carrying the name
            // attribute has to be the root of the message.
            XmlNodeList nodes = xml.ChildNodes;
            for (int i = 0; i < nodes.Count; ++i)
            {
                XmlNode node = nodes.Item(i);
                // Only the first version node is used. It returns true even when its fields fail
                // to parse, and in that case the format falls back to Format0.
                if (node.Attributes["name"] != null && node.Attributes["name"].Value == "version")
                {
                    // A node with no arguments child throws outside the try, and the exception
                    // reaches the caller.
                    XmlNodeList argumentsNodes = node.SelectNodes("arguments")[0].ChildNodes;
                    try
                    {
                        int major = int.Parse(argumentsNodes[0].InnerText);
                        int minor = int.Parse(argumentsNodes[1].InnerText);
                        int release = int.Parse(argumentsNodes[2].InnerText);
                        int build = int.Parse(argumentsNodes[3].InnerText);
                        string builddate = argumentsNodes[4].InnerText;

                        // InitVersion runs only after all five fields have parsed. A failure on
                        // any field therefore leaves the stored version, fullVersion and
                        // isOldVersion unchanged.
                        InitVersion(major, minor, release, build, builddate);
                    }
                    catch
                    {
                        protocolFormat = SocketProtocolFormat.Format0;
                    }
                    return true;
                }
            }
            // With no version node, every field keeps its previous value, including the default
            // format.
            return false;
        }

        /// <summary>
        /// from XML to resolution.
        /// </summary>
        internal bool ParserXml2Resolution(XmlDocument xml, ref int x, ref int y)
        {
            XmlNodeList nodes = xml.ChildNodes;
            for (int i = 0; i < nodes.Count; ++i)
            {
                XmlNode node = nodes.Item(i);
                if (node.Attributes["name"] != null && node.Attributes["name"].Value == "resolution")
                {
                    try
                    {
                        // Takes x and y from the object's property children by their id attribute.
                        // Fewer than two children, or a parse error, gives false.
                        XmlNodeList argumentsNodes = node.SelectNodes("arguments")[0].SelectNodes("object")[0].ChildNodes;
                        if ( argumentsNodes.Count < 2 )
                        {
                            return false;
                        }
                        for (int j = 0; j < argumentsNodes.Count; ++j)
                        {
                            // Children are matched by id, not by position. For example, a y
                            // property of 600 followed by an x property of 800 gives x 800 and y
                            // 600. Other ids are ignored. A child with no id attribute throws
                            // inside the try, the loop moves on to the next top-level node, and x
                            // may already have been written.
                            string id = argumentsNodes[j].Attributes.GetNamedItem("id").Value;
                            if ( id == "x" )
                            {
                                x = int.Parse(argumentsNodes[j].InnerText);
                            }
                            else if ( id == "y" )
                            {
                                y = int.Parse(argumentsNodes[j].InnerText);
                            }
                        }
                        // True needs only two or more children, not both ids. If x or y is
                        // missing, that ref value keeps what the caller passed in, which is zero
                        // in the client.
                        return true;
                    }
                    catch { }
                }
            }
            return false;
        }

        /// <summary>
        /// The arguments are read by position: x first, then y, then the serial number as text.
        /// </summary>
        internal bool ParserXml2DeviceInfo(XmlDocument xml, ref string sn, ref int x, ref int y)
        {
            XmlNodeList nodes = xml.ChildNodes;
            for (int i = 0; i < nodes.Count; ++i)
            {
                XmlNode node = nodes.Item(i);
                if (node.Attributes["name"] != null && node.Attributes["name"].Value == "information")
                {
                    try
                    {
                        XmlNodeList argumentsNodes = node.SelectNodes("arguments")[0].ChildNodes;
                        // When there are fewer than three arguments, the method returns before any
                        // ref value has been changed.
                        if (argumentsNodes.Count < 3)
                        {
                            return false;
                        }
                        // If y fails to parse, x has already been written. The caught exception
                        // sends the loop on, and the method ends up returning false.
                        x = int.Parse(argumentsNodes[0].InnerText);
                        y = int.Parse(argumentsNodes[1].InnerText);
                        sn = argumentsNodes[2].InnerText;
                        return true;
                    }
                    catch { }
                }
            }
            return false;
        }


        /// <summary>
        /// Only the new protocol format builds a request; any other format returns an empty string.
        /// </summary>
        internal string GetRequestString()
        {
            string str = string.Empty;

            // protocolFormat is only set once the version reply has been parsed, so calling this
            // earlier returns an empty string.
            switch (protocolFormat)
            {
                case SocketProtocolFormat.Format0x0102:
                    // WriteStartDocument is never called, so no XML declaration is written and the
                    // output starts directly with the invoke element.
                    using (StringWriter sw = new StringWriter())
                    {
                        XmlTextWriter xtw = new XmlTextWriter(sw);
                        xtw.Formatting = Formatting.None;

                        /*
                        <invoke name="send_request" returntype="xml">
                             <arguments>
                                 <object>
                                     <property id="version"><number>258</number></property>
                                     <property id="type"><number>1</number></property>
                                     <property id="app_name"><string>c:\MultiTouch\Tools\PQGestureSampleCSharp.exe</string></property>
                                     <property id="process_id"><number>5056</number></property>
                                 </object>
                             </arguments>
                         </invoke>
                         \0
                        */
                        xtw.WriteStartElement("invoke");
                        xtw.WriteStartAttribute("name");
                        xtw.WriteString("send_request");
                        xtw.WriteEndAttribute();
                        xtw.WriteStartAttribute("returntype");
                        xtw.WriteString("xml");
                        xtw.WriteEndAttribute();

                        xtw.WriteStartElement("arguments");
                        xtw.WriteStartElement("object");
                        WriteSendRequestProperty(xtw, "id", "version", "number", GetProtocolString());
                        switch (TouchOptions.Request)
                        {
                            case ConnectRequestType.RQST_RAWDATA_ALL:
                                // Type 2 asks the server for all raw data; every other request
                                // type sends 1.
                                WriteSendRequestProperty(xtw, "id", "type", "number", "2");
                                break;
                            default:
                                WriteSendRequestProperty(xtw, "id", "type", "number", "1");
                                break;
                        }
                        // appExePath and appProcessId only ever hold their constructor values, so
                        // the request always sends an empty name and -1.
                        WriteSendRequestProperty(xtw, "id", "app_name", "string", appExePath);
                        WriteSendRequestProperty(xtw, "id", "process_id", "number", appProcessId.ToString());
                        xtw.WriteEndElement();
                        xtw.WriteEndElement();
                        xtw.WriteEndElement();
                        // Each request ends with '\0', which marks where one message stops on the
                        // stream.
                        str = sw.ToString() + '\0';
                    }
                    break;
                default:
                    str = string.Empty;
                    break;

            }
            return str;
        }

        /// <summary>
        /// Unlike GetRequestString, this builds its message whatever protocolFormat is. The result
        /// is an invoke element named get_resolution with an empty arguments element, followed by
        /// '\0'. The server's answer comes back as a resolution message, which ParserXml2Resolution
        /// reads.
        /// </summary>
        internal string GetServerResolutionString()
        {
            string str = string.Empty;
            using (StringWriter sw = new StringWriter())
            {
                XmlTextWriter xtw = new XmlTextWriter(sw);
                xtw.Formatting = Formatting.None;
                xtw.WriteStartElement("invoke");
                xtw.WriteStartAttribute("name");
                xtw.WriteString("get_resolution");
                xtw.WriteEndAttribute();
                xtw.WriteStartAttribute("returntype");
                xtw.WriteString("xml");
                xtw.WriteEndAttribute();

                xtw.WriteStartElement("arguments");
                xtw.WriteEndElement();
                xtw.WriteEndElement();
                str = sw.ToString() + '\0';
            }
            return str;
        }

        /// <summary>
        /// Sends the client's own maximum raw data resolution as x and y properties. For example,
        /// limits of 1920 and 1080 give a property with id x holding the number 1920, followed by
        /// one with id y holding 1080.
        /// </summary>
        internal string SetRawDataResolutionString()
        {
            string str = string.Empty;
            using (StringWriter sw = new StringWriter())
            {
                XmlTextWriter xtw = new XmlTextWriter(sw);
                xtw.Formatting = Formatting.None;
                xtw.WriteStartElement("invoke");
                xtw.WriteStartAttribute("name");
                xtw.WriteString("set_rawdata_resolution");
                xtw.WriteEndAttribute();
                xtw.WriteStartAttribute("returntype");
                xtw.WriteString("xml");
                xtw.WriteEndAttribute();

                xtw.WriteStartElement("arguments");
                xtw.WriteStartElement("object");
                WriteSendRequestProperty(xtw, 
                                        "id", 
                                        "x",
                                        "number",
                                        TouchOptions.MAX_RAWDATA_RESOLUTION_X.ToString() );
                WriteSendRequestProperty(xtw,
                                        "id",
                                        "y",
                                        "number",
                                        TouchOptions.MAX_RAWDATA_RESOLUTION_Y.ToString());
                xtw.WriteEndElement();
                xtw.WriteEndElement();
                xtw.WriteEndElement();

                str = sw.ToString() + '\0';
            }
            return str;
        }

        /// <summary>
        /// The move_threshold value is the same MoveDistThreshold that RawBlob.CheckIsMoving
        /// compares move distances against. The client sends this message first, right after
        /// connecting.
        /// </summary>
        internal string GetMoveThresholdString()
        {
            string str = string.Empty;
            using (StringWriter sw = new StringWriter())
            {
                XmlTextWriter xtw = new XmlTextWriter(sw);
                xtw.Formatting = Formatting.None;
                xtw.WriteStartElement("invoke");
                xtw.WriteStartAttribute("name");
                xtw.WriteString("send_threshold");
                xtw.WriteEndAttribute();
                xtw.WriteStartAttribute("returntype");
                xtw.WriteString("xml");
                xtw.WriteEndAttribute();

                xtw.WriteStartElement("arguments");
                xtw.WriteStartElement("object");
                WriteSendRequestProperty(xtw,
                                        "id",
                                        "move_threshold",
                                        "number",
                                        TouchOptions.MoveDistThreshold.ToString());
                xtw.WriteEndElement();
                xtw.WriteEndElement();
                xtw.WriteEndElement();

                str = sw.ToString() + '\0';
            }
            return str;
        }

        /// <summary>
        /// Writes &lt;property
        /// attributeName="attributeString"&gt;&lt;elementName&gt;elementString&lt;/elementName&gt;&lt;/property&gt;.
        /// </summary>
        private void WriteSendRequestProperty(XmlTextWriter xtw,
                                        string attributeName,
                                        string attributeString,
                                        string elementName,
                                        string elementString)
        {
            xtw.WriteStartElement("property");
            xtw.WriteStartAttribute(attributeName);
            xtw.WriteString(attributeString);
            xtw.WriteEndAttribute();
            xtw.WriteStartElement(elementName);
            // WriteString escapes markup characters, so a value containing < or & is sent as an
            // entity and does not break the element structure.
            xtw.WriteString(elementString);
            xtw.WriteEndElement();
            xtw.WriteEndElement();
        }

        /// <summary>
        /// The only caller runs inside the Format0x0102 case, so the empty default is never reached
        /// from there.
        /// </summary>
        private string GetProtocolString()
        {
            string retStr = string.Empty;
            switch (protocolFormat)
            {
                case SocketProtocolFormat.Format0x0102:
                    // 258 is 0x0102, matching the Format0x0102 name.
                    retStr = "258";
                    break;
                default:
                    break;
            }
            return retStr;
        }
    }//*end class MTSocketServer *//
}
