/*
 * Loads application settings from a flat XML file into fields when constructed, and writes them
 * back on request. The constructor stores the path and calls readXML at once, so each property
 * holds the file's value, or its field default where an element is missing or reading stopped
 * early. Callers change the settable properties and then call writeXML, which rewrites the whole
 * file from the current fields under an APPLICATION root. The two timer values have no setters, so
 * they come only from the file and are written back unchanged.
 */
using System;
using System.Text;
using System.Xml;

namespace MicroStudioF.Classes
{
    class XMLAppConf {

        private string m_defaultIP;
        private string m_defaultCom;
        private int m_mainTimerValue;
        private int m_profileTimerValue;
        private Units m_defaultUnit;
        /// <summary>
        /// Used when the file has no DEFAULT_XML element; the field holds a bare file name, and
        /// only the DefaultXML getter adds the folder.
        /// </summary>
        private string m_defaultXML = "Default.xml";
        private int m_defaultMode;
        private string m_xmlFile;
        private XmlTextReader m_reader;
        private XmlTextWriter m_writer;


        public string DefaultIP {
            get { return m_defaultIP; }
            set { m_defaultIP = value; }
        }

        public string DefaultCom {
            get { return m_defaultCom; }
            set { m_defaultCom = value; }
        }

        public int MainTimerValue {
            get { return m_mainTimerValue; }
        }

        public int ProfileTimerValue {
            get { return m_profileTimerValue; }
        }

        public Units DefaultUnit {
            get { return m_defaultUnit; }
            set { m_defaultUnit = value; }
        }

        public int DefaultMode {
            get { return m_defaultMode; }
            set { m_defaultMode = value; }
        }

        /// <summary>
        /// The getter adds the XML folder but the setter and writeXML use the bare name, so with
        /// "Default.xml" stored the getter returns XML\Default.xml while the file still holds
        /// Default.xml; assigning a getter result back would give XML\XML\Default.xml.
        /// </summary>
        public string DefaultXML {
            get { return "XML\\" + m_defaultXML; }
            set { m_defaultXML = value; }
        }

        public XMLAppConf(string _file) {
            m_xmlFile = _file;
            readXML();
        }

        public void readXML() {
            try {
                m_reader = new XmlTextReader(m_xmlFile);
                // External resources such as DTDs are not resolved while the file is read.
                m_reader.XmlResolver = null;

                // Element names are matched wherever they occur, whatever their nesting, and if a
                // name repeats the last occurrence wins.
                while (m_reader.Read()) {
                    if (m_reader.NodeType == XmlNodeType.Element) {
                        switch (m_reader.Name) {
                            case "DEFAULT_IP":
                                // The extra Read steps onto the element's text node, whose Value
                                // is the setting; the end tag that follows is passed over because
                                // only elements are handled.
                                m_reader.Read();
                                m_defaultIP = m_reader.Value;
                                break;

                            case "DEFAULT_COM":
                                m_reader.Read();
                                m_defaultCom = m_reader.Value;
                                break;

                            case "MAIN_TIMER":
                                m_reader.Read();
                                // Non-numeric text throws here, and the catch below then ends
                                // reading: settings already read are kept, and those after this
                                // element keep their previous values.
                                m_mainTimerValue = int.Parse(m_reader.Value);
                                break;

                            case "PROFILE_TIMER":
                                m_reader.Read();
                                m_profileTimerValue = int.Parse(m_reader.Value);
                                break;

                            case "DEFAULT_XML":
                                m_reader.Read();
                                m_defaultXML = m_reader.Value;
                                break;

                            case "DEFAULT_MODE":
                                m_reader.Read();
                                m_defaultMode = int.Parse(m_reader.Value);
                                break;

                            case "DEFAULT_UNIT":
                                m_reader.Read();
                                // Only the exact spellings Inch, Milimeter and Pixel are
                                // recognised, and any other text leaves the unit as it was; the
                                // break inside each branch leaves the switch.
                                if (m_reader.Value == "Inch") {
                                    m_defaultUnit = Units.Inches;
                                    break;
                                }
                                else if (m_reader.Value == "Milimeter") {
                                    m_defaultUnit = Units.Milimeters;
                                    break;
                                }
                                else if (m_reader.Value == "Pixel") {
                                    m_defaultUnit = Units.Pixels;
                                    break;
                                }
                                break;

                            default:
                                break;          
                        }
                    }
                }
            }
            catch (Exception) { }
            finally {
                // Closed on failure too, so the file is not left open.
                if (m_reader != null) {
                    m_reader.Close();
                }
            }
        }

        /// <summary>
        /// Rewrites the file from scratch, so any element not written here is dropped from it.
        /// </summary>
        public void writeXML() {
            try {
                m_writer = new XmlTextWriter(m_xmlFile, Encoding.UTF8);
                m_writer.WriteStartDocument();
                m_writer.WriteStartElement("APPLICATION");
                // Newline text between the elements puts one setting on each line; readXML passes
                // over these nodes because it acts only on elements.
                m_writer.WriteString(Environment.NewLine);


                m_writer.WriteStartElement("DEFAULT_IP");
                m_writer.WriteString(m_defaultIP);
                m_writer.WriteEndElement();
                m_writer.WriteString(Environment.NewLine);

                m_writer.WriteStartElement("DEFAULT_COM");
                m_writer.WriteString(m_defaultCom);
                m_writer.WriteEndElement();
                m_writer.WriteString(Environment.NewLine);

                m_writer.WriteStartElement("MAIN_TIMER");
                // Timers are formatted with the invariant culture, so the text does not depend on
                // the system locale.
                m_writer.WriteString(m_mainTimerValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
                m_writer.WriteEndElement();
                m_writer.WriteString(Environment.NewLine);

                m_writer.WriteStartElement("PROFILE_TIMER");
                m_writer.WriteString(m_profileTimerValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
                m_writer.WriteEndElement();
                m_writer.WriteString(Environment.NewLine);

                m_writer.WriteStartElement("DEFAULT_XML");
                m_writer.WriteString(m_defaultXML);
                m_writer.WriteEndElement();
                m_writer.WriteString(Environment.NewLine);

                m_writer.WriteStartElement("DEFAULT_MODE");
                m_writer.WriteString(m_defaultMode.ToString());
                m_writer.WriteEndElement();
                m_writer.WriteString(Environment.NewLine);

                // A unit other than the three known values writes an empty element, which readXML
                // does not match, so on the next read the unit keeps whatever value it had.
                m_writer.WriteStartElement("DEFAULT_UNIT");
                if (m_defaultUnit == Units.Milimeters) {
                    m_writer.WriteString("Milimeter");
                }
                else if (m_defaultUnit == Units.Inches) {
                    m_writer.WriteString("Inch");
                }
                else if (m_defaultUnit == Units.Pixels) {
                    m_writer.WriteString("Pixel");
                }
                m_writer.WriteEndElement();
                m_writer.WriteString(Environment.NewLine);

                // Closes APPLICATION; Close then ends the document and releases the file.
                m_writer.WriteEndElement();
                m_writer.Close();
            }
            catch (Exception) {
                // Closed on failure too, so the file is not left locked.
                if (m_writer != null) {
                    m_writer.Close();
                }
            }
        }
    }
}
