namespace MicroStudioF.Classes
{
    /// <summary>
    /// Profile layout of a sensor: bytes sent and the window of active pixels in them.
    /// </summary>
    class Signal {

        private int m_bytes;
        private int m_firstActivePix;
        private int m_numActivePix;

        public Signal(int _bytes, int _firstActivePix, int _numActivePix) {
            m_bytes = _bytes;
            m_firstActivePix = _firstActivePix;
            m_numActivePix = _numActivePix;
        }

        public int Bytes {
            get { return m_bytes; }
        }

        public int FirstActivePix {
            get { return m_firstActivePix; }
        }

        public int NumActivePix {
            get { return m_numActivePix; }
        }
    }
}
