/*
 * Reads one sensor configuration XML file in a single forward pass in the constructor and exposes
 * the values through read-only properties. The constructor walks every element with an
 * XmlTextReader and switches on the element name. It uses readValue to step onto an element's
 * text, and toInt and the invariant culture to parse numbers. Any exception ends the pass
 * silently, so fields keep whatever was read up to that point, and the reader is closed in every
 * case. The *_string properties join the lists or format the signal for display.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using LaserSensorCore.Sensor;

namespace MicroStudioF.Classes
{
    /// <summary>
    /// One sensor configuration file; element names are the property names. A missing or broken
    /// file leaves the defaults (empty lists, zeros, nulls) or the values read before the failure.
    /// </summary>
    class XMLConfigurations {

        /// <summary>
        /// Filled in document order: repeated SENSOR, MODE and EEPROM_PAR elements append, while
        /// each scalar field below keeps the last occurrence of its element.
        /// </summary>
        private List<string> m_sensorList = new List<string>();
        private bool m_signalRead;
        private int m_dataBytes;
        private List<Mode> m_modes = new List<Mode>();
        private double m_spixSize;
        private int m_spixRange;
        private List<string> m_eepromPars = new List<string>();
        private int m_baudRate;
        private bool m_ethEnabled;
        /// <summary>
        /// Starts as Signal(0, 0, 0), so SIGNAL is never null, even when the file has no SIGNAL
        /// element or reading stops before it.
        /// </summary>
        private Signal m_signal = new Signal(0, 0, 0);
        private bool m_eepromRw;
        private string m_userLow;
        private string m_userHigh;
        private XmlTextReader m_reader;

        public XMLConfigurations(string _file) {
            // Any exception in the pass is swallowed by the empty catch below, whether from a
            // missing file, malformed XML or a failed parse. Fields read so far are kept, and the
            // rest keep their defaults.
            try {
                m_reader = new XmlTextReader(_file);
                // A null resolver keeps the reader from fetching external DTDs or entities that
                // the file refers to.
                m_reader.XmlResolver = null;

                while (m_reader.Read()) {
                    if (m_reader.NodeType == XmlNodeType.Element) {
                        // Names are matched case-sensitively at any depth, so nesting is not
                        // checked. Unknown elements, end tags and text nodes fall through without
                        // effect.
                        switch (m_reader.Name) {
                            case "SENSOR":
                                m_sensorList.Add(readValue());
                                break;

                            case "SIGNAL_READ":
                                // bool.Parse accepts only true or false, in any letter case. Any
                                // other text throws and ends the pass here.
                                m_signalRead = bool.Parse(readValue());
                                break;

                            case "DATA_BYTES":
                                m_dataBytes = toInt(readValue());
                                break;

                            case "MODE":
                                // The attribute is read before readValue moves the reader off the
                                // element onto its text, where GetAttribute no longer sees it. A
                                // missing NUMBER gives null, which int.Parse rejects, ending the
                                // pass.
                                int number = toInt(m_reader.GetAttribute("NUMBER"));
                                m_modes.Add(new Mode(number, readValue()));
                                break;

                            case "SPIX_SIZE":
                                // The invariant culture reads a point as the decimal separator
                                // under any current culture, so "10.5" gives 10.5 even where the
                                // comma is the separator.
                                m_spixSize = double.Parse(readValue(), CultureInfo.InvariantCulture);
                                break;

                            case "SPIX_RANGE":
                                m_spixRange = toInt(readValue());
                                break;

                            case "EEPROM_PAR":
                                m_eepromPars.Add(readValue());
                                break;

                            case "BAUD_RATE":
                                m_baudRate = toInt(readValue());
                                break;

                            case "ETH_ENABLED":
                                m_ethEnabled = bool.Parse(readValue());
                                break;

                            case "SIGNAL":
                                // SIGNAL carries its values only in attributes, so readValue is
                                // not called. All three attributes must be present and integral,
                                // or the pass ends and the default signal is kept.
                                m_signal = new Signal(toInt(m_reader.GetAttribute("BYTES")),
                                    toInt(m_reader.GetAttribute("FIRST_ACTIVE_PIX")), toInt(m_reader.GetAttribute("NUM_ACTIVE_PIX")));
                                break;

                            case "EEPROM_RW":
                                m_eepromRw = bool.Parse(readValue());
                                break;

                            case "USER_LOW":
                                m_userLow = readValue();
                                break;

                            case "USER_HIGH":
                                m_userHigh = readValue();
                                break;
                        }
                    }
                }
            }
            catch (Exception) { }
            finally {
                // Runs after success or failure alike. The reader is null only if its constructor
                // threw.
                if (m_reader != null) {
                    m_reader.Close();
                }
            }
        }

        /// <summary>
        /// Steps from a start tag onto its text
        /// </summary>
        private string readValue() {
            // For <X>text</X> this lands on the text node, so the loop's next Read continues after
            // it. For an element with no text, it lands on the next node instead and returns that
            // node's Value.
            m_reader.Read();
            return m_reader.Value;
        }

        private static int toInt(string _value) {
            // Null or non-integer text throws here, and the constructor's catch turns that into an
            // early stop.
            return int.Parse(_value, CultureInfo.InvariantCulture);
        }

        public string SENSOR_LIST_string {
            // Joined with ", " in file order: two SENSOR elements give "LS-256, LS-256E".
            get { return String.Join(", ", m_sensorList); }
        }

        public string MODE_LIST_string {
            // Shows each mode's LongName, not its number.
            get { return String.Join(", ", m_modes.Select(mode => mode.LongName)); }
        }

        public string EEPROM_PAR_string {
            get { return String.Join(", ", m_eepromPars); }
        }

        /// <summary>
        /// Bytes and active window, e.g. "256 B, active 8..247"
        /// </summary>
        public string SIGNAL_string_short {
            // The last active pixel is first + count - 1, so first 8 with count 240 gives 8..247.
            // The default signal reads "0 B, active 0..-1".
            get { return m_signal.Bytes + " B, active " + m_signal.FirstActivePix + ".." + (m_signal.FirstActivePix + m_signal.NumActivePix - 1); }
        }

        public bool SIGNAL_READ {
            get { return m_signalRead; }
        }

        public int DATA_BYTES {
            get { return m_dataBytes; }
        }

        public List<Mode> Modes {
            // Returns the list itself, so changes a caller makes are seen here too.
            get { return m_modes; }
        }

        public double SPIX_SIZE {
            get { return m_spixSize; }
        }

        public int SPIX_RANGE {
            get { return m_spixRange; }
        }

        public List<string> EEPROM_PARS {
            // Returns the live list, as Modes does.
            get { return m_eepromPars; }
        }

        public int BAUD_RATE {
            get { return m_baudRate; }
        }

        public bool ETH_ENABLED {
            get { return m_ethEnabled; }
        }

        public Signal SIGNAL {
            get { return m_signal; }
        }

        public bool EEPROM_RW {
            get { return m_eepromRw; }
        }

        public string USER_LOW {
            get { return m_userLow; }
        }

        public string USER_HIGH {
            get { return m_userHigh; }
        }
    }
}
