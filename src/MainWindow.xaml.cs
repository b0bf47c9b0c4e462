/*
 * Runs a full-screen sensor front end with three tabs: Distance, Profile and Options. It loads app
 * settings and an XML sensor description, connects over Ethernet or serial, and shows live
 * readings, a history graph and a pixel profile. Sensor events go through the Dispatcher into the
 * shared history queue, the min/max fields and m_actualData, and a 200 ms timer repaints the value
 * labels from that state in the active unit. A tap on the value or the profile toggles a freeze
 * that stops the sensor timer, while a horizontal stylus drag or a header click plays a slide
 * storyboard whose completion selects the target tab and restarts the matching sensor timer. The
 * Options tab applies the chosen XML file, which both connect buttons redo before connecting, and
 * the Excel buttons append the shown value or the whole history to a workbook.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Windows.Threading;
using System.Windows.Media.Media3D;
using LaserSensorCore.Sensor;
using System.IO;
using Microsoft.Win32;
using System.Windows.Media.Animation;
using LaserSensorCore.Connections;
using MicroStudioF.Components;
using MicroStudioF.Classes;

namespace MicroStudioF
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Screen Resolution
        /// </summary>
        private Size m_screenResolution;

        /// <summary>
        /// Windows grid resolution used for sizing controls
        /// </summary>
        private Size m_gridResolution;

        /// <summary>
        /// Default setting file
        /// </summary>
        private string m_defauultAppXmlFile = "settings.xml";

        /// <summary>
        /// History values queue
        /// </summary>
        private Queue<int> m_measuredValues;

        /// <summary>
        /// Freeze Flag 
        /// </summary>
        private bool m_stopProgram;

        /// <summary>
        /// System Gesture
        /// </summary>
        private SystemGesture m_tcGesture;

        /// <summary>
        /// Start position for gesture calculation 
        /// </summary>
        private Point m_tcStartPosition;

        /// <summary>
        /// Text size 
        /// </summary>
        private double m_textSize;

        /// <summary>
        /// Maximum values queue size
        /// </summary>
        private static int VALUES_HISTORY_SIZE = 600;

        /// <summary>
        /// Min measured value
        /// </summary>
        private int m_measuredValueMin = int.MaxValue;

        /// <summary>
        /// Max measured value
        /// </summary>
        private int m_measuredValueMax = int.MinValue;

        /// <summary>
        /// Display tmer values
        /// </summary>
        private static int DISPLAY_TIMER_VALUE = 200;

        /// <summary>
        /// TCP port of the sensor's Ethernet connection
        /// </summary>
        private static int ETHERNET_PORT = 10001;

        /// <summary>
        /// Sensor class object
        /// </summary>
        private SensorClass m_sensor;

        /// <summary>
        /// Target Tab 
        /// </summary>
        private TargetTab m_targetTab;

        /// <summary>
        /// App XML object
        /// </summary>
        private XMLAppConf m_xmlAppConf;

        /// <summary>
        /// XML configurations
        /// </summary>
        private XMLConfigurations m_xmlConf;

        /// <summary>
        /// Temporary xml configurations
        /// </summary>
        private XMLConfigurations m_xmlConf_temp;

        /// <summary>
        /// XML files in XML folder
        /// </summary>
        private string[] m_xmlFiles;

        /// <summary>
        /// Measured values display timer object
        /// </summary>
        private System.Timers.Timer m_measuredValue_display;

        /// <summary>
        /// Actual measured value
        /// </summary>
        private SensorDataFormat m_actualData;

        /// <summary>
        /// Connection flag
        /// </summary>
        private bool m_connected;

        /// <summary>
        /// Shift animation speed
        /// </summary>
        private double m_animationShiftSpeed = 0.3;

        /// <summary>
        /// FadeIn animation speed
        /// </summary>
        private double m_animationFadeInSpeed = 0.25;

        /// <summary>
        /// Actial display unit
        /// </summary>
        private Units m_activeUnit;

        /// <summary>
        /// Paused color
        /// </summary>
        private SolidColorBrush m_pausedColor = new SolidColorBrush(Color.FromArgb(180, 191, 48, 48));

        /// <summary>
        /// Column number of lblHeaderDistance
        /// </summary>
        private int m_colHeaderDistance;

        /// <summary>
        /// Gesture timer object
        /// </summary>
        private System.Timers.Timer m_gestureTimer;

        /// <summary>
        /// Gesture done flag, on slide gesture tab is changing, so this flag is used for prevent freeze
        /// </summary>
        private bool m_gestureDone;

        /// <summary>
        /// Freeze click flag, if measured vakue was clicked, this field is true
        /// </summary>
        private bool m_measuredValueClicked;

        /// <summary>
        /// Freeze click flag, if profile graph was clicked, this field is true
        /// </summary>
        private bool m_graphProfileClicked;

        /// <summary>
        /// Flag to active clicks from Tab control TopHeader
        /// </summary>
        private bool m_stylusDownClicked;

        /// <summary>
        /// Storyboard for shift animation
        /// </summary>
        private Storyboard m_animationShiftStoryboard;

        /// <summary>
        /// Storyboard for fade in animation
        /// </summary>
        private Storyboard m_animationFadeInStoryboard;

        /// <summary>
        /// Storyboard for fade in out animation
        /// </summary>
        private Storyboard m_animationFadeInOutStoryboard;

        /// <summary>
        /// Radial gradient for active tabs
        /// </summary>
        private RadialGradientBrush m_gradientHeader;

        /// <summary>
        /// Inactive Brush color
        /// </summary>
        private SolidColorBrush m_brushInactive = new SolidColorBrush(Color.FromArgb(255, 100, 100, 100));

        /// <summary>
        /// Background brush color
        /// </summary>
        private SolidColorBrush m_brushBackground = new SolidColorBrush(Color.FromArgb(255, 58, 58, 58));

        /// <summary>
        /// Active brush color
        /// </summary>
        private SolidColorBrush m_brushActive = Brushes.White;

        #region EXCEL
        
        /// <summary>
        /// Excel Application
        /// </summary>
        private Microsoft.Office.Interop.Excel.Application m_excelApplication;

        /// <summary>
        /// Excel Workbook
        /// </summary>
        private Microsoft.Office.Interop.Excel.Workbook m_excelWorkbook;

        /// <summary>
        /// Excel Sheets
        /// </summary>
        private Microsoft.Office.Interop.Excel.Sheets m_excelSheet;

        /// <summary>
        /// Excel Worksheet for measured values
        /// </summary>
        private Microsoft.Office.Interop.Excel.Worksheet m_excelWorksheetMeasure;

        /// <summary>
        /// Excel Worksheet for history
        /// </summary>
        private Microsoft.Office.Interop.Excel.Worksheet m_excelWorksheetHistory;

        /// <summary>
        /// Excel file created flag
        /// </summary>
        private bool m_excelCreated;

        /// <summary>
        /// Actual Excel Row
        /// </summary>
        private int m_excelPositionMeasure;

        /// <summary>
        /// Actual Excel Row
        /// </summary>
        private int m_excelPositionHistory;

        /// <summary>
        /// Start Excel with a new workbook holding the Measure and History worksheets
        /// </summary>
        private void createExcelFile()
        {
            // Excel is made visible so the user can watch and keep the rows written by the Excel
            // buttons; this object is replaced whenever the workbook is recreated.
            m_excelApplication = new Microsoft.Office.Interop.Excel.Application();
            m_excelApplication.Visible = true;
            m_excelWorkbook = m_excelApplication.Workbooks.Add(Type.Missing);
            m_excelSheet = m_excelWorkbook.Worksheets;

            // COM worksheet indexing starts at 1, so index 1 is the first sheet of the new
            // workbook, which is renamed Measure.
            m_excelWorksheetMeasure = (Microsoft.Office.Interop.Excel.Worksheet)m_excelSheet[1];
            m_excelWorksheetMeasure.Name = "Measure";
            // Passing Measure as the After argument places History directly behind it.
            m_excelWorksheetHistory = (Microsoft.Office.Interop.Excel.Worksheet)m_excelSheet.Add(Type.Missing, m_excelWorksheetMeasure, Type.Missing, Type.Missing);
            m_excelWorksheetHistory.Name = "History";

            // Both row counters restart at 1 for every new workbook, so writing begins again at A1
            // in each sheet.
            m_excelPositionMeasure = 1;
            m_excelPositionHistory = 1;
            m_excelCreated = true;
        }

        /// <summary>
        /// Write the shown value and its unit into the next row of Measure
        /// </summary>
        private void handleExcelMeasure()
        {
            // This writes the label text, which is the formatted value in the active unit (for
            // example "00042" or a millimetre string), not the raw pixel count.
            m_excelWorksheetMeasure.get_Range("A" + m_excelPositionMeasure, Type.Missing).Value2 = lblMeasuredValue.Content;
            m_excelWorksheetMeasure.get_Range("B" + m_excelPositionMeasure, Type.Missing).Value2 = lblMeaseuredValue_unit.Content;
            // The next click writes one row lower: row 1, then 2, and so on.
            m_excelPositionMeasure++;
        }

        /// <summary>
        /// Write every history value into the next row of History, one value a column
        /// </summary>
        private void handleExcelAll()
        {
            int column = 1;
            // ToArray takes a snapshot in queue order, oldest value first, so column A holds the
            // oldest reading; with 599 values the last column is getExcelColumnName(599) = "WA".
            foreach (int value in m_measuredValues.ToArray())
            {
                m_excelWorksheetHistory.get_Range(getExcelColumnName(column) + m_excelPositionHistory, Type.Missing).Value2 = value;
                column++;
            }
            // Each click uses a new row, so successive snapshots stack under one another.
            m_excelPositionHistory++;
        }
        #endregion

        #region connection defaults

        /// <summary>
        /// Connection defaults
        /// </summary>
        public void connectionDefaults()
        {
            try
            {
                // The handlers are attached before the connection is opened, and the catch block
                // detaches them again if any later step throws.
                m_sensor.OnMeasuredDataRecieve += m_sensor_OnMeasuredDataRecieve;
                m_sensor.OnProfileRecieve += m_sensor_OnProfileRecieve;

                m_sensor.Connect(true);
                // The stored default mode is sent to the sensor and also marked on the mode
                // selector so the screen and the device agree.
                m_sensor.set_Mode(m_xmlAppConf.DefaultMode);
                modeChanger.setActiveMode(m_xmlAppConf.DefaultMode);

                // Timer interval initialization
                m_sensor.MainTimerInterval = m_xmlAppConf.MainTimerValue;
                // Both intervals come from the app settings file, not from the sensor XML.
                m_sensor.ProfileTImerInterval = m_xmlAppConf.ProfileTimerValue;

                // Signal and data lengths come from the XML applied just before connecting, which
                // is why both connect buttons call btnApplyXMLFile_Click first.
                m_sensor.SignalLength = m_xmlConf.SIGNAL.Bytes;
                m_sensor.DataLength = m_xmlConf.DATA_BYTES;

                // The threshold is cut with the same FirstActivePix/NumActivePix window as each
                // received profile, so threshold points line up with profile points; for example
                // FirstActivePix 10 and NumActivePix 100 keep elements 10 to 109.
                graphProfile.Threshold = m_sensor.THRProfileX.Skip(m_xmlConf.SIGNAL.FirstActivePix).Take(m_xmlConf.SIGNAL.NumActivePix).ToArray();

                // The Distance and Profile headers become clickable only on a successful
                // connection; setControlsDefaults and disconnectionDefaults remove these handlers.
                lblHeaderDistance.MouseLeftButtonDown += new MouseButtonEventHandler(lblHeaderDistance_MouseLeftButtonDown);
                lblHeaderProfile.MouseLeftButtonDown += new MouseButtonEventHandler(lblHeaderProfile_MouseLeftButtonDown);

                // This is set only when every step above succeeded; the connect buttons read it
                // right after this call to decide whether to switch to "Disconnect".
                m_connected = true;
            }
            catch (Exception ex)
            {
                // A failed step releases the connection and its handlers again and tells the user.
                m_sensor.OnMeasuredDataRecieve -= m_sensor_OnMeasuredDataRecieve;
                m_sensor.OnProfileRecieve -= m_sensor_OnProfileRecieve;
                m_sensor.Disconnect();
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Disconnection defaults
        /// </summary>
        private void disconnectionDefaults()
        {
            // A new delegate for the same method and instance compares equal to the one added, so
            // this removes the handler added in connectionDefaults; removing a handler that was
            // never added does nothing.
            lblHeaderDistance.MouseLeftButtonDown -= new MouseButtonEventHandler(lblHeaderDistance_MouseLeftButtonDown);
            lblHeaderProfile.MouseLeftButtonDown -= new MouseButtonEventHandler(lblHeaderProfile_MouseLeftButtonDown);
        }

        #endregion

        /// <summary>
        /// Default constructor of MainWindow
        /// </summary>
        public MainWindow()
        {
            // InitializeComponent must run first because setControlsDefaults sizes and colours the
            // controls it creates.
            InitializeComponent();

            // Controls initialization
            setControlsDefaults();
            modeChanger.OnModeChangerClick += new ModeChanger.ModeChangerClickHandler(modeChanger_OnModeChangerClick);

            // Read default XML setting file
            m_xmlAppConf = new XMLAppConf(m_defauultAppXmlFile);
            // The unit label is set once here from the saved unit; later afterUnitChange keeps it
            // in step.
            m_activeUnit = m_xmlAppConf.DefaultUnit;

            if (m_activeUnit == Units.Pixels)
            {
                lblMeaseuredValue_unit.Content = "px";
            }
            else if (m_activeUnit == Units.Milimeters)
            {
                lblMeaseuredValue_unit.Content = "mm";
            }
            else if (m_activeUnit == Units.Inches)
            {
                lblMeaseuredValue_unit.Content = "in";
            }


            // Getting XML files in /XML folder
            m_xmlFiles = Directory.GetFiles("XML");
            cbXmlFile.ItemsSource = m_xmlFiles;
            if (m_xmlFiles.Length > 0)
            {
                // The first file is selected as a starting value, then replaced by the saved
                // default on the next step.
                cbXmlFile.SelectedValue = m_xmlFiles[0];
            }

            // Select and parse XMl file from setting
            cbXmlFile.SelectedValue = m_xmlAppConf.DefaultXML;
            // The window is not loaded yet, so the selection change above recorded m_xmlConf_temp
            // without running the fade animation; the data is shown directly here instead.
            showXMLData(new XMLConfigurations((string)cbXmlFile.SelectedValue));
            // Applying the XML here sets m_xmlConf, which the unit conversions, the profile
            // handler and connecting all read.
            btnApplyXMLFile_Click(null, null);

            cbSerialPort.ItemsSource = SerialPort.GetPortNames();
            cbSerialPort.SelectedValue = m_xmlAppConf.DefaultCom;
            tbEthernetIp.Text = m_xmlAppConf.DefaultIP;

            // Max history values initialization
            m_measuredValues = new Queue<int>(VALUES_HISTORY_SIZE);

            // Graph initialization
            graphHistory.HistoryLength = VALUES_HISTORY_SIZE;

            // Timer for displaying measured values
            m_measuredValue_display = new System.Timers.Timer();
            // The display timer is created stopped; afterTabChange starts it on the Distance tab
            // and freeze/unfreeze start it as well.
            m_measuredValue_display.Interval = DISPLAY_TIMER_VALUE;
            m_measuredValue_display.Elapsed += new System.Timers.ElapsedEventHandler(m_measuredValue_display_Elapsed);

            // Gesture timer, for calculating single click
            m_gestureTimer = new System.Timers.Timer();
            // A stylus tap waits 200 ms so that a drag gesture has time to set m_gestureDone
            // before the tap is treated as a freeze toggle.
            m_gestureTimer.Interval = 200;
            m_gestureTimer.Elapsed += new System.Timers.ElapsedEventHandler(m_gestureTimer_Elapsed);
        }

        /// <summary>
        /// Gesture timer elapsed event method
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void m_gestureTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // One-shot use: the timer is stopped at once so each stylus down is judged a single
            // time.
            m_gestureTimer.Stop();
            // When a drag happened during the wait, the tap is ignored so a tab slide does not
            // also freeze the display.
            if (!m_gestureDone)
            {
                // Only taps that landed on the measured value or the profile graph toggle freeze;
                // taps elsewhere on the tab control just reset the flags below.
                if (m_measuredValueClicked || m_graphProfileClicked)
                {
                    if (!m_stopProgram)
                    {
                        // This runs on a timer thread; freeze only touches the sensor and the
                        // System.Timers timer, while unfreeze goes through the Dispatcher to read
                        // the selected tab.
                        freeze();
                    }
                    else
                    {
                        unfreeze();
                    }
                }
            }

            // All four flags are cleared on every tick, so the next stylus down starts from a
            // clean state.
            m_gestureDone = false;
            m_measuredValueClicked = false;
            m_graphProfileClicked = false;
            m_stylusDownClicked = false;
        }

        /// <summary>
        /// Reser Max and Min measured values
        /// </summary>
        private void resetMinMax()
        {
            // The extreme sentinel values mean "no reading yet"; the display skips the min/max
            // labels until a new reading replaces them, so the labels keep their old text until
            // then.
            m_measuredValueMin = int.MaxValue;
            m_measuredValueMax = int.MinValue;
        }

        /// <summary>
        /// Reset min max values and clear history graph
        /// </summary>
        private void resetHistoryGraph()
        {
            resetMinMax();
            // The history queue, the graph and the min/max are cleared together so the graph and
            // the numbers never describe different sets of readings.
            m_measuredValues.Clear();
            graphHistory.resetGraph();
        }

        /// <summary>
        /// Freeze displayed values
        /// </summary>
        private void freeze()
        {
            // The flag is set before stopping the sensor so the display and profile handlers
            // already paint in the paused colour.
            m_stopProgram = true;
            if (m_sensor != null)
            {
                m_sensor.stopTimer();
            }
            // The display timer is started even when frozen so the paused red colour gets painted
            // on its next tick.
            m_measuredValue_display.Start();
        }

        /// <summary>
        /// Unfreeze displayed values and restart the timer of the active tab
        /// </summary>
        private void unfreeze()
        {
            m_stopProgram = false;
            m_measuredValue_display.Start();
            // The tab control belongs to the UI thread, and unfreeze can be called from the
            // gesture timer's thread, so the selected tab is read through the Dispatcher.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
            delegate()
            {
                if (m_sensor == null)
                {
                    return;
                }

                // Only the timer of the visible tab is restarted: MAIN for Distance and PROFILE
                // for Profile; on the Options tab no sensor timer is started.
                if (tabControlMain.SelectedValue == tabItemDistance)
                {
                    m_sensor.startTimer(TimerType.MAIN_TIMER);
                }
                else if (tabControlMain.SelectedValue == tabItemProfile)
                {
                    m_sensor.startTimer(TimerType.PROFILE_TIMER);
                }
            }));
        }

        /// <summary>
        /// Measured values display timer elapsed event method
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void m_measuredValue_display_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // The labels belong to the UI thread, so each 200 ms tick marshals its work through
            // the Dispatcher.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
            delegate()
            {
                // Until the first reading arrives, m_actualData is null and the labels are left
                // untouched.
                if (m_actualData != null)
                {
                    // Change color of measurement text, if object is not visible
                    if (m_actualData.ObjectVisibleX == true)
                    {
                        lblMeasuredValue.Foreground = Brushes.White;
                        lblMeaseuredValue_unit.Foreground = Brushes.White;
                    }
                    else
                    {
                        // When the object is not seen, the text takes the background colour and
                        // fades into the background instead of disappearing from the layout.
                        lblMeasuredValue.Foreground = m_brushBackground;
                        lblMeaseuredValue_unit.Foreground = m_brushBackground;
                    }

                    // if paused set label's foreground to red
                    if (m_stopProgram == true)
                    {
                        // Freezing overrides only the value label; the unit label keeps the colour
                        // chosen above.
                        lblMeasuredValue.Foreground = m_pausedColor;
                    }

                    // Setting measured values to labels
                    if (m_activeUnit == Units.Pixels)
                    {
                        // The "00000" format pads pixel counts to five digits, so 42 shows as
                        // "00042".
                        lblMeasuredValue.Content = m_actualData.MeasuredValueX.ToString("00000");

                        // The sentinel check keeps the labels from showing int.MaxValue or
                        // int.MinValue before any reading has set them.
                        if (m_measuredValueMin != int.MaxValue)
                        {
                            lblMinValue.Content = m_measuredValueMin.ToString("00000");
                        }

                        if (m_measuredValueMax != int.MinValue)
                        {
                            lblMaxValue.Content = m_measuredValueMax.ToString("00000");
                        }
                    }
                    else if (m_activeUnit == Units.Milimeters)
                    {
                        // The same pixel value is converted through units_toMM, so the millimetre
                        // display depends on SPIX_SIZE of the applied XML.
                        lblMeasuredValue.Content = units_toMM(m_actualData.MeasuredValueX).numberToThreeDecimals();

                        if (m_measuredValueMin != int.MaxValue)
                        {
                            lblMinValue.Content = units_toMM(m_measuredValueMin).numberToThreeDecimals();
                        }

                        if (m_measuredValueMax != int.MinValue)
                        {
                            lblMaxValue.Content = units_toMM(m_measuredValueMax).numberToThreeDecimals();
                        }
                    }
                    else if (m_activeUnit == Units.Inches)
                    {
                        lblMeasuredValue.Content = units_toIN(m_actualData.MeasuredValueX).numberToFourDecimals();

                        if (m_measuredValueMin != int.MaxValue)
                        {
                            lblMinValue.Content = units_toIN(m_measuredValueMin).numberToFourDecimals();
                        }

                        if (m_measuredValueMax != int.MinValue)
                        {
                            lblMaxValue.Content = units_toIN(m_measuredValueMax).numberToFourDecimals();
                        }
                    }
                }
            }));
        }

        /// <summary>
        /// Event method of new measured value recieved
        /// </summary>
        /// <param name="_sensorData"></param>
        void m_sensor_OnMeasuredDataRecieve(SensorDataFormat _sensorData)
        {
            // Draw values and set min max
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
            delegate()
            {
                // Add value to history and remove if there is more than maximum values; on the
                // UI thread, like every other use of the queue.
                m_measuredValues.Enqueue(_sensorData.MeasuredValueX);
                // After an enqueue the count is checked against 600, so the queue holds at most
                // 599 values: the 600th enqueue immediately drops the oldest.
                if (m_measuredValues.Count == VALUES_HISTORY_SIZE)
                {
                    m_measuredValues.Dequeue();
                }

                // The latest sample is stored for the display timer, which shows it on its next
                // tick rather than at once.
                m_actualData = _sensorData;
                graphHistory.drawValues(m_measuredValues);
                // Min and max are compared against every sample, so they cover all readings since
                // the last reset, not only those still in the history queue.
                if (m_measuredValueMax < _sensorData.MeasuredValueX)
                    m_measuredValueMax = _sensorData.MeasuredValueX;
                if (m_measuredValueMin > _sensorData.MeasuredValueX)
                    m_measuredValueMin = _sensorData.MeasuredValueX;
            }));
        }

        /// <summary>
        /// Event method of new profile recieved
        /// </summary>
        /// <param name="_profile"></param>
        void m_sensor_OnProfileRecieve(byte[] _profile)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
            delegate()
            {
                // Get active pixels
                byte[] profile = _profile.Skip(m_xmlConf.SIGNAL.FirstActivePix).Take(m_xmlConf.SIGNAL.NumActivePix).ToArray();

                // A frozen display draws the profile in red, matching the red value label.
                if (m_stopProgram)
                {
                    graphProfile.DrawRed = true;
                }
                else
                {
                    graphProfile.DrawRed = false;
                }

                // Draw values 
                graphProfile.drawValues(profile);
            }));
        }

        /// <summary>
        /// Set controls defaults from XML files in /Xml folder
        /// </summary>
        private void setControlsDefaults()
        {
            // Windows resolution
            m_screenResolution.Width = SystemParameters.PrimaryScreenWidth;
            // Primary screen size in device-independent units drives all sizing below, so the
            // layout assumes the window fills that screen.
            m_screenResolution.Height = SystemParameters.PrimaryScreenHeight;

            // Grid sizing resolution
            m_gridResolution.Width = 64;
            // The screen is treated as a 64 by 36 grid of cells; control sizes below are given as
            // whole numbers of cells.
            m_gridResolution.Height = 36;

            // Setting font sizes
            m_textSize = (m_screenResolution.Width / 100);

            Resources["labelOptionsHeaderTextSize"] = 2 * m_textSize;
            Resources["labelHeaderTextSize"] = 1.5 * m_textSize;
            Resources["labelTextSize"] = 1.1 * m_textSize;
            Resources["buttonTextSize"] = 1.0 * m_textSize;
            Resources["defaultTextSize"] = 1.5 * m_textSize;
            Resources["labelMinMaxTextSize"] = 3 * m_textSize;

            // The main value font is one fifth of the screen height, for example 216 on a
            // 1080-high screen.
            lblMeasuredValue.FontSize = m_screenResolution.Height / 5;
            lblSWVersion.FontSize = m_textSize;
            lblMeaseuredValue_unit.FontSize = m_textSize * 4;
            
            // Header tabs color
            m_gradientHeader = new RadialGradientBrush();
            m_gradientHeader.GradientOrigin = new Point(0.5, 1);
            m_gradientHeader.GradientStops.Add(new GradientStop(Color.FromArgb(50, 3, 101, 199), 0));
            m_gradientHeader.GradientStops.Add(new GradientStop(Color.FromArgb(0, 255, 255, 255), 0.75));
            lblHeaderDistance.Foreground = m_brushInactive;
            lblHeaderProfile.Foreground = m_brushInactive;
            lblHeaderOptions.Foreground = m_brushActive;
            // The window starts on the Options tab, so only its header is drawn active here.
            lblHeaderOptions.Background = m_gradientHeader;

            // Set size of tabcontrol and grids
            tabControlMain.Width = m_screenResolution.Width;
            gridTabItem1.Width = m_screenResolution.Width;
            gridTabItem2.Width = m_screenResolution.Width;
            gridTabItem3.Width = m_screenResolution.Width;
            
            // The graphs span 62 of 64 columns: 1920 / 64 * 62 = 1860 wide; history is 15 rows
            // high (450 at 1080) and profile 30 rows high (900).
            graphHistory.Width = m_screenResolution.Width / m_gridResolution.Width * 62;
            graphHistory.Height = m_screenResolution.Height / m_gridResolution.Height * 15;
            graphHistory.drawBasicLines();

            graphProfile.Width = m_screenResolution.Width / m_gridResolution.Width * 62;
            graphProfile.Height = m_screenResolution.Height / m_gridResolution.Height * 30;
            graphProfile.drawBasicLines();

            modeChanger.FontSize = m_textSize * 1.5;
            modeChanger.Width = m_screenResolution.Width / m_gridResolution.Width * 61;
            modeChanger.Height = m_screenResolution.Height / m_gridResolution.Height * 2;


            // Saving column of lblHeaderDistance, which i hide if profile is activen, so I need to move it
            m_colHeaderDistance = Grid.GetColumn(lblHeaderDistance);
            // The header click handlers are removed so the Distance and Profile headers do nothing
            // until connectionDefaults adds them.
            lblHeaderDistance.MouseLeftButtonDown -= new MouseButtonEventHandler(lblHeaderDistance_MouseLeftButtonDown);
            lblHeaderProfile.MouseLeftButtonDown -= new MouseButtonEventHandler(lblHeaderProfile_MouseLeftButtonDown);
        }

        /// <summary>
        /// Change tab method
        /// </summary>
        private void afterTabChange()
        {
            // Passing null removes the running margin animation; without this the animated slide
            // offset would hide the margin reset below.
            gridTabItem1.BeginAnimation(FrameworkElement.MarginProperty, null);
            gridTabItem2.BeginAnimation(FrameworkElement.MarginProperty, null);
            gridTabItem3.BeginAnimation(FrameworkElement.MarginProperty, null);

            var t = new Thickness(0);
            gridTabItem1.Margin = t;
            gridTabItem2.Margin = t;
            gridTabItem3.Margin = t;

            // An opacity animation that is still running takes precedence over this local value,
            // so the fade-in started just before still shows.
            gridTabItem1.Opacity = 1;
            gridTabItem2.Opacity = 1;
            gridTabItem3.Opacity = 1;

            // The display timer is stopped on every tab change and restarted only for the Distance
            // tab, the only tab that shows the value labels.
            m_measuredValue_display.Stop();
            lblHeaderDistance.Background = null;
            lblHeaderProfile.Background = null;
            lblHeaderOptions.Background = null;
            if (tabControlMain.SelectedValue == tabItemDistance)
            {
                lblHeaderDistance.Background = m_gradientHeader;
                lblHeaderDistance.Foreground = m_brushActive;
                lblHeaderProfile.Foreground = m_brushInactive;
                lblHeaderOptions.Foreground = m_brushInactive;
                m_measuredValue_display.Start();
                // No sensor timer is started when disconnected or frozen; unfreeze starts the
                // right one later.
                if (m_sensor != null && !m_stopProgram)
                {
                    m_sensor.startTimer(TimerType.MAIN_TIMER);
                }
            }
            else if (tabControlMain.SelectedValue == tabItemProfile)
            {
                lblHeaderProfile.Background = m_gradientHeader;
                lblHeaderDistance.Foreground = m_brushInactive;
                lblHeaderProfile.Foreground = m_brushActive;
                lblHeaderOptions.Foreground = m_brushInactive;
                if (m_sensor != null && !m_stopProgram)
                {
                    m_sensor.startTimer(TimerType.PROFILE_TIMER);
                }
            }
            else if (tabControlMain.SelectedValue == tabItemOptions)
            {
                lblHeaderOptions.Background = m_gradientHeader;
                lblHeaderDistance.Foreground = m_brushInactive;
                lblHeaderProfile.Foreground = m_brushInactive;
                lblHeaderOptions.Foreground = m_brushActive;
            }
        }

        /// <summary>
        /// Animate control shift
        /// </summary>
        /// <param name="_grid"></param>
        /// <param name="_dir"></param>
        private void animationShift(Grid _grid, AnimDirection _dir)
        {
            // The storyboard is only built here; each caller must call Begin on
            // m_animationShiftStoryboard.
            ThicknessAnimation animMargin = new ThicknessAnimation();
            animMargin.From = _grid.Margin;
            var t = _grid.Margin;
            if (_dir == AnimDirection.Left)
            {
                // The grid moves two screen widths to the side, far enough to leave the screen
                // fully while fading from opacity 1 to 0 over 0.3 s.
                t.Left = t.Left - 2 * m_screenResolution.Width;
            }
            else if (_dir == AnimDirection.Right)
            {
                t.Left = t.Left + 2 * m_screenResolution.Width;
            }
            animMargin.To = t;
            animMargin.Duration = new Duration(TimeSpan.FromSeconds(m_animationShiftSpeed));

            DoubleAnimation animOpacity = new DoubleAnimation();
            animOpacity.From = 1.0;
            animOpacity.To = 0.0;
            animOpacity.Duration = new Duration(TimeSpan.FromSeconds(m_animationShiftSpeed));

            // A new storyboard is created on every call, each with its own Completed handler that
            // performs the tab switch.
            m_animationShiftStoryboard = new Storyboard();
            m_animationShiftStoryboard.Completed += new EventHandler(storyboard_Completed);
            m_animationShiftStoryboard.Duration = new Duration(TimeSpan.FromSeconds(m_animationShiftSpeed));

            m_animationShiftStoryboard.Children.Add(animMargin);
            m_animationShiftStoryboard.Children.Add(animOpacity);

            Storyboard.SetTarget(animMargin, _grid);
            Storyboard.SetTargetProperty(animMargin, new PropertyPath(MarginProperty));
            Storyboard.SetTarget(animOpacity, _grid);
            Storyboard.SetTargetProperty(animOpacity, new PropertyPath(OpacityProperty));
        }

        /// <summary>
        /// Storyboard completed method, after storyboard completed, tab change
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void storyboard_Completed(object sender, EventArgs e)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
            delegate()
            {
                // Clearing the opacity animations lets the local opacity set below take effect on
                // the grid that just faded out.
                gridTabItem1.BeginAnimation(FrameworkElement.OpacityProperty, null);
                gridTabItem2.BeginAnimation(FrameworkElement.OpacityProperty, null);
                gridTabItem3.BeginAnimation(FrameworkElement.OpacityProperty, null);
                if (m_targetTab == TargetTab.Distance)
                {
                    // The target grid starts fully transparent and fades in after its tab is
                    // selected.
                    gridTabItem1.Opacity = 0;
                    animationFadeIn(gridTabItem1);
                    tabControlMain.SelectedValue = tabItemDistance;
                }
                else if (m_targetTab == TargetTab.Profile)
                {
                    gridTabItem2.Opacity = 0;
                    animationFadeIn(gridTabItem2);
                    tabControlMain.SelectedValue = tabItemProfile;
                }
                else if (m_targetTab == TargetTab.Options)
                {
                    gridTabItem3.Opacity = 0;
                    animationFadeIn(gridTabItem3);
                    tabControlMain.SelectedValue = tabItemOptions;
                }
                // The fade-in storyboard built by animationFadeIn is started here, after the
                // target tab has been selected.
                m_animationFadeInStoryboard.Begin();
                // afterTabChange resets margins and restarts the display and sensor timers for the
                // new tab.
                afterTabChange();
            }));
        }

        /// <summary>
        /// Animate control fade in
        /// </summary>
        /// <param name="_grid"></param>
        private void animationFadeIn(Grid _grid)
        {

            DoubleAnimation animOpacity = new DoubleAnimation();
            animOpacity.From = 0.0;
            animOpacity.To = 1.0;
            animOpacity.Duration = new Duration(TimeSpan.FromSeconds(m_animationFadeInSpeed));

            // Like the shift storyboard, this one is replaced on each call and must be started by
            // the caller.
            m_animationFadeInStoryboard = new Storyboard();
            m_animationFadeInStoryboard.Completed += new EventHandler(m_animationFadeInStoryboard_Completed);
            m_animationFadeInStoryboard.Duration = new Duration(TimeSpan.FromSeconds(m_animationFadeInSpeed));

            m_animationFadeInStoryboard.Children.Add(animOpacity);

            Storyboard.SetTarget(animOpacity, _grid);
            Storyboard.SetTargetProperty(animOpacity, new PropertyPath(OpacityProperty));
        }

        /// <summary>
        /// Animate control fade in out
        /// </summary>
        /// <param name="_grid"></param>
        private void animationFadeInOut(Grid _grid)
        {
            DoubleAnimation animOpacity = new DoubleAnimation();
            animOpacity.From = 1.0;
            animOpacity.To = 0.0;
            animOpacity.Duration = new Duration(TimeSpan.FromSeconds(m_animationFadeInSpeed));

            // The fade-out lasts as long as the fade-in, 0.25 s, so swapping the XML parameter
            // panel takes about half a second in all.
            m_animationFadeInOutStoryboard = new Storyboard();
            m_animationFadeInOutStoryboard.Completed += new EventHandler(m_animationFadeInOutStoryboard_Completed);
            m_animationFadeInOutStoryboard.Duration = new Duration(TimeSpan.FromSeconds(m_animationFadeInSpeed));

            m_animationFadeInOutStoryboard.Children.Add(animOpacity);

            Storyboard.SetTarget(animOpacity, _grid);
            Storyboard.SetTargetProperty(animOpacity, new PropertyPath(OpacityProperty));
        }

        /// <summary>
        /// Xml parameters fade ininonin storyboard completed method
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void m_animationFadeInOutStoryboard_Completed(object sender, EventArgs e)
        {
            // m_xmlConf_temp is assigned in cbXmlFile_SelectionChanged right after this storyboard
            // begins, and it is already set when the fade-out completes.
            showXMLData(m_xmlConf_temp);
            animationFadeIn(gridXmlParametters);
            m_animationFadeInStoryboard.Begin();
        }

        /// <summary>
        /// Empty handler attached to each fade-in storyboard; nothing waits for the fade-in to
        /// finish.
        /// </summary>
        void m_animationFadeInStoryboard_Completed(object sender, EventArgs e)
        {
        }


        /// <summary>
        /// Method for handling gesture events to right slide
        /// </summary>
        private void handleRightShift()
        {
            // Tabs are ordered Distance, Profile, Options; a right swipe moves one tab toward
            // Distance and does nothing on Distance.
            if (tabControlMain.SelectedValue == tabItemDistance)
            {
                return;
            }
            else if (tabControlMain.SelectedValue == tabItemProfile)
            {
                m_targetTab = TargetTab.Distance;
                animationShift(gridTabItem2, AnimDirection.Right);
                m_animationShiftStoryboard.Begin();
            }
            else if (tabControlMain.SelectedValue == tabItemOptions)
            {
                m_targetTab = TargetTab.Profile;
                animationShift(gridTabItem3, AnimDirection.Right);
                m_animationShiftStoryboard.Begin();
            }
        }

        /// <summary>
        /// Method for handling gesture events to left slide
        /// </summary>
        private void handleLeftShift()
        {
            // A left swipe moves one tab toward Options; on the Options tab no branch matches, so
            // it does nothing.
            if (tabControlMain.SelectedValue == tabItemDistance)
            {
                m_targetTab = TargetTab.Profile;
                animationShift(gridTabItem1, AnimDirection.Left);
                m_animationShiftStoryboard.Begin();
            }
            else if (tabControlMain.SelectedValue == tabItemProfile)
            {
                m_targetTab = TargetTab.Options;
                animationShift(gridTabItem2, AnimDirection.Left);
                m_animationShiftStoryboard.Begin();
            }
        }

        /// <summary>
        /// Header Options mouse down event method
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lblHeaderOptions_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only the current grid slides out; the target tab is chosen in storyboard_Completed
            // from m_targetTab.
            if (tabControlMain.SelectedValue != tabItemOptions)
            {
                m_targetTab = TargetTab.Options;
                if (tabControlMain.SelectedValue == tabItemDistance)
                {
                    animationShift(gridTabItem1, AnimDirection.Left);
                }
                else if (tabControlMain.SelectedValue == tabItemProfile)
                {
                    animationShift(gridTabItem2, AnimDirection.Left);
                }
                m_animationShiftStoryboard.Begin();
            }
        }

        /// <summary>
        /// Header Profile mouse down event method
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lblHeaderProfile_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (tabControlMain.SelectedValue != tabItemProfile)
            {
                m_targetTab = TargetTab.Profile;
                // The slide direction follows tab order: leaving Distance goes left, leaving
                // Options goes right.
                if (tabControlMain.SelectedValue == tabItemDistance)
                {
                    animationShift(gridTabItem1, AnimDirection.Left);
                }
                else if(tabControlMain.SelectedValue == tabItemOptions)
                {
                    animationShift(gridTabItem3, AnimDirection.Right);
                }
                m_animationShiftStoryboard.Begin();
            }
        }

        /// <summary>
        /// Header Distance mouse down event method
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lblHeaderDistance_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (tabControlMain.SelectedValue != tabItemDistance)
            {
                m_targetTab = TargetTab.Distance;
                // Distance is the first tab, so leaving either other tab slides right.
                if (tabControlMain.SelectedValue == tabItemProfile)
                {
                    animationShift(gridTabItem2, AnimDirection.Right);
                }
                else if (tabControlMain.SelectedValue == tabItemOptions)
                {
                    animationShift(gridTabItem3, AnimDirection.Right);
                }
                m_animationShiftStoryboard.Begin();
            }
        }

        #region EVENTS

        /// <summary>
        /// Closes the main window.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Minimises the window instead of closing it.
        /// </summary>
        private void btnMinimuze_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        /// <summary>
        /// Records where the stylus went down, for the swipe distance in tabControlMain_StylusUp,
        /// and starts the 200 ms tap timer.
        /// </summary>
        private void tabControlMain_StylusDown(object sender, StylusDownEventArgs e)
        {
            m_tcStartPosition = e.GetPosition(this);
            // Cleared again by the gesture timer, so later mouse clicks toggle freeze directly.
            m_stylusDownClicked = true;
            m_gestureTimer.Start();
        }

        /// <summary>
        /// Only a drag is recorded; it marks the gesture as done so the pending tap timer skips the
        /// freeze toggle.
        /// </summary>
        private void tabControlMain_StylusSystemGesture(object sender, StylusSystemGestureEventArgs e)
        {
            if (e.SystemGesture == SystemGesture.Drag)
            {
                m_tcGesture = e.SystemGesture;
                m_gestureDone = true;

            }
        }

        /// <summary>
        /// Compares the lift position with the stylus-down position to pick the swipe direction.
        /// </summary>
        private void tabControlMain_StylusUp(object sender, StylusEventArgs e)
        {
            Point position = e.GetPosition(this);

            if (m_tcGesture == SystemGesture.Drag)
            {
                // A drag must move more than 100 units sideways to count as a swipe; shorter drags
                // change nothing.
                if (Math.Abs(position.X - m_tcStartPosition.X) > 100)
                {
                    if (position.X > m_tcStartPosition.X)
                    {
                        handleRightShift();
                    }
                    else if (position.X < m_tcStartPosition.X)
                    {
                        handleLeftShift();
                    }
                }
            }
        }

        /// <summary>
        /// Creates the workbook on first use, then appends the shown value to the Measure sheet.
        /// </summary>
        private void imageExcelMeasure_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!m_excelCreated)
            {
                createExcelFile();
            }

            try
            {
                handleExcelMeasure();
            }
            catch (Exception)
            {
                // If the write throws, a new workbook is created and the write is tried once more;
                // a second failure is not caught here.
                createExcelFile();
                handleExcelMeasure();
            }
        }

        /// <summary>
        /// Same pattern as the measure button, but appends the whole history snapshot as one row of
        /// the History sheet.
        /// </summary>
        private void imageExcelAll_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if(!m_excelCreated)
            {
                createExcelFile();
            }

            try
            {
                handleExcelAll();
            }
            catch (Exception)
            {
                createExcelFile();
                handleExcelAll();
            }
        }

        private void modeChanger_OnModeChangerClick(int _modeNumber)
        {
            // Min, max and history are cleared so readings from different modes are not mixed.
            // Without a connection the mode is only saved; connectionDefaults sets it on connect.
            resetHistoryGraph();
            if (m_connected)
            {
                m_sensor.set_Mode(_modeNumber);
            }
            m_xmlAppConf.DefaultMode = _modeNumber;
            m_xmlAppConf.writeXML();
        }

        /// <summary>
        /// Tapping the max label clears both min and max, so tracking restarts from the next
        /// reading.
        /// </summary>
        private void lblMaxValue_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            resetMinMax();
        }

        /// <summary>
        /// The click target is always flagged for the gesture timer; it toggles freeze here only
        /// when the click did not come from a stylus-down, which waits for the timer instead.
        /// </summary>
        private void lblMeasuredValue_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_measuredValueClicked = true;
            if (!m_stylusDownClicked)
            {
                if (!m_stopProgram)
                {
                    freeze();
                }
                else
                {
                    unfreeze();
                }
            }
        }

        /// <summary>
        /// Each tap on the unit label moves to the next unit and saves it.
        /// </summary>
        private void lblMeaseuredValue_unit_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.afterUnitChange();
        }

        /// <summary>
        /// Return number to excel name of column, for example 1 = A, 2 = B, .. 28 = AB, 29 = AC ... 
        /// </summary>
        /// <param name="columnNumber"></param>
        /// <returns></returns>
        private string getExcelColumnName(int columnNumber)
        {
            // Bijective base-26 conversion: 28 gives modulo 27 % 26 = 1, letter "B", dividend (28
            // - 1) / 26 = 1; then modulo 0, letter "A", giving "AB".
            int dividend = columnNumber;
            string columnName = String.Empty;
            int modulo;
            // A column number of zero or less skips the loop and returns an empty string.
            while (dividend > 0)
            {
                modulo = (dividend - 1) % 26;
                // 65 is the character code of 'A', so a modulo of 0 to 25 maps to A to Z, and each
                // new letter is put in front.
                columnName = Convert.ToChar(65 + modulo).ToString() + columnName;
                dividend = (dividend - modulo) / 26;
            }
            return columnName;
        }

        /// <summary>
        /// Same freeze toggle as a tap on the measured value, applied to the profile graph.
        /// </summary>
        private void graphProfile_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_graphProfileClicked = true;
            if (!m_stylusDownClicked)
            {
                if (!m_stopProgram)
                {
                    freeze();
                }
                else
                {
                    unfreeze();
                }
            }
        }

        /// <summary>
        /// Toggles the Ethernet connection; the same button connects and disconnects depending on
        /// m_connected.
        /// </summary>
        private void btnEthernetConnect_Click(object sender, RoutedEventArgs e)
        {
            if (!m_connected)
            {
                // The selected XML is applied first so connectionDefaults reads lengths and pixel
                // windows from the file currently chosen.
                btnApplyXMLFile_Click(null, null);
                ConnectionData conn = new ConnectionData(ConnectionType.ETH, tbEthernetIp.Text, ETHERNET_PORT);
                m_sensor = new SensorClass(conn);
                connectionDefaults();

                // connectionDefaults leaves m_connected false on failure, so the button and saved
                // IP change only after a successful connect.
                if (m_connected)
                {
                    btnEthernetConnect.Content = "Disconnect";
                    m_xmlAppConf.DefaultIP = tbEthernetIp.Text;
                    m_xmlAppConf.writeXML();
                }
            }
            else
            {
                // Disconnecting also removes the header click handlers, so tabs can then change
                // only by swipe or the Options header.
                m_sensor.Disconnect();
                disconnectionDefaults();
                btnEthernetConnect.Content = "Connect";
                m_connected = false;
            }
        }

        /// <summary>
        /// Serial variant of the Ethernet handler; the baud rate comes from the applied XML, not
        /// from the UI.
        /// </summary>
        private void btnSerialConnect_Click(object sender, RoutedEventArgs e)
        {
            if (!m_connected)
            {
                btnApplyXMLFile_Click(null, null);
                ConnectionData conn = new ConnectionData(ConnectionType.COM, cbSerialPort.Text, m_xmlConf.BAUD_RATE);
                m_sensor = new SensorClass(conn);
                connectionDefaults();

                if (m_connected)
                {
                    btnSerialConnect.Content = "Disconnect";
                    // The saved port is the selected list value, while the connection used the
                    // combo box text.
                    m_xmlAppConf.DefaultCom = (string)cbSerialPort.SelectedValue;
                    m_xmlAppConf.writeXML();
                }
            }
            else
            {
                m_sensor.Disconnect();
                disconnectionDefaults();
                btnSerialConnect.Content = "Connect";
                m_connected = false;
            }
        }

        /// <summary>
        /// During construction the window is not loaded yet, so only m_xmlConf_temp is updated and
        /// no fade runs.
        /// </summary>
        private void cbXmlFile_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.IsLoaded)
            {
                animationFadeInOut(gridXmlParametters);
                m_animationFadeInOutStoryboard.Begin();
            }
            
            // The new file is parsed for display only; the sensor keeps using m_xmlConf until the
            // apply button or a connect button applies it.
            m_xmlConf_temp = new XMLConfigurations((string)cbXmlFile.SelectedValue);
        }

        /// <summary>
        /// Copies the parsed XML fields into the read-only labels of the Options tab.
        /// </summary>
        private void showXMLData(XMLConfigurations _xmlc)
        {
            lblXmlSensorList.Content = _xmlc.SENSOR_LIST_string;
            lblXmlSignalRead.Content = _xmlc.SIGNAL_READ;
            lblXmlSignal.Content = _xmlc.SIGNAL_string_short;
            lblXmlBaudRate.Content = _xmlc.BAUD_RATE;
            lblXmlPixelRange.Content = _xmlc.SPIX_RANGE;
            lblXmlPixelSize.Content = _xmlc.SPIX_SIZE;

            // The EEPROM list and user range labels are updated only when the file has those
            // values; otherwise they keep whatever they showed before.
            if (_xmlc.EEPROM_PARS.Count>0)
            {
                lblXmlEepromPars.Content = _xmlc.EEPROM_PAR_string;
            }

            lblXmlEepromRw.Content = _xmlc.EEPROM_RW;

            if (_xmlc.USER_LOW!=null)
            {
                lblXmlEepromUser.Content = "From: " + _xmlc.USER_LOW + "  To: " + _xmlc.USER_HIGH;
            }
            lblXmlModes.Content = _xmlc.MODE_LIST_string;
            lblXmlEthActive.Content = _xmlc.ETH_ENABLED;
            lblXmlDataBytes.Content = _xmlc.DATA_BYTES;
        }

        /// <summary>
        /// Apply selected XML
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnApplyXMLFile_Click(object sender, RoutedEventArgs e)
        {
            // This becomes the configuration used for unit conversion, profile slicing and
            // connecting, replacing any earlier file.
            m_xmlConf = new XMLConfigurations((string)cbXmlFile.SelectedValue);
            
            // Set graph values
            graphHistory.MaxValue = m_xmlConf.SPIX_RANGE;

            // Change helper control for modes
            modeChanger.ItemWIdth = m_screenResolution.Width / m_gridResolution.Width * 61 / m_xmlConf.Modes.Count;
            modeChanger.processModes(m_xmlConf.Modes);

            if (m_xmlConf.ETH_ENABLED)
            {
                gridEthernet.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                gridEthernet.Visibility = System.Windows.Visibility.Hidden;
            }

            // Files that do not read the signal hide the Profile header, and the Distance header
            // moves into its column to take the place.
            if (!m_xmlConf.SIGNAL_READ)
            {
                // Set lblHeaderDistance to lblHeaderProfile column, lblHeaderProfile is hidden
                lblHeaderProfile.Visibility = System.Windows.Visibility.Hidden;
                Grid.SetColumn(lblHeaderDistance, Grid.GetColumn(lblHeaderProfile));
            }
            else
            {
                // Set lblHeaderDistance to original column, lblHeaderProfile is visible
                Grid.SetColumn(lblHeaderDistance, m_colHeaderDistance);
                lblHeaderProfile.Visibility = System.Windows.Visibility.Visible;
            }
            
            // Save XML to default XML
            m_xmlAppConf.DefaultXML = cbXmlFile.SelectedValue.ToString().Remove(0, 4);
            m_xmlAppConf.writeXML();
        }

        /// <summary>
        /// The port list is read again on every opening, so ports added after startup appear.
        /// </summary>
        private void cbSerialPort_DropDownOpened(object sender, EventArgs e)
        {
            cbSerialPort.ItemsSource = SerialPort.GetPortNames();
        }

        /// <summary>
        /// Opens the Windows on-screen keyboard for text entry on the touch screen.
        /// </summary>
        private void gridKeyboard_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Process.Start("osk.exe");
        }

        #endregion

        #region UNITS

        /// <summary>
        /// Switch display unit to the next one and save it to settings
        /// </summary>
        private void afterUnitChange()
        {
            // The unit cycles px, mm, in and back to px on each tap, and each choice is saved to
            // the settings file.
            if (m_activeUnit == Units.Pixels)
            {
                m_activeUnit = Units.Milimeters;
                lblMeaseuredValue_unit.Content = "mm";
            }
            else if (m_activeUnit == Units.Milimeters)
            {
                m_activeUnit = Units.Inches;
                lblMeaseuredValue_unit.Content = "in";
            }
            else if (m_activeUnit == Units.Inches)
            {
                m_activeUnit = Units.Pixels;
                lblMeaseuredValue_unit.Content = "px";
            }

            m_xmlAppConf.DefaultUnit = m_activeUnit;
            m_xmlAppConf.writeXML();
        }

        /// <summary>
        /// Pixel value divided by 1000 times SPIX_SIZE: with SPIX_SIZE 7, 12000 gives 12 * 7 = 84.
        /// </summary>
        private double units_toMM(int _value)
        {
            return (_value / 1000.0) * m_xmlConf.SPIX_SIZE;
        }

        /// <summary>
        /// Millimetres divided by 25.4 per inch: 84 mm gives about 3.307.
        /// </summary>
        private double units_toIN(int _value)
        {
            return units_toMM(_value) / 25.4;
        }

        /// <summary>
        /// Inverse of units_toMM, truncated by the int cast: with SPIX_SIZE 7, 84 gives 1000 * 84 /
        /// 7 = 12000.
        /// </summary>
        private int units_fromMM(double _value)
        {
            return (int)((1000*_value)/m_xmlConf.SPIX_SIZE);
        }

        /// <summary>
        /// Inches are turned into millimetres first, then into pixels through units_fromMM.
        /// </summary>
        private int units_fromIN(double _value)
        {
            return units_fromMM(_value * 25.4);
        }

        #endregion
    }
}
