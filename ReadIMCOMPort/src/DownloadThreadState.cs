/*
 * Carries two short arrays and a ModBusStatus value through plain get/set properties with no
 * checks or copying, so callers share whatever array references they assign.
 */
using System.Windows.Forms;
using Butek.ModBus;

namespace ReadIMCOMPort
{
    public class DownloadThreadState
    {
        public short[] DataIn
        {
            get { return dataIn; }
            set { dataIn = value; }
        }

        public short[] DataOut
        {
            get { return dataOut; }
            set { dataOut = value; }
        }

        public ModBusStatus ExchangeStatus
        {
            get { return exchangeStatus; }
            set { exchangeStatus = value; }
        }

        /// <summary>
        /// With no initializer, DataIn and DataOut read as null until a caller sets them.
        /// </summary>
        private short[] dataIn;
        private short[] dataOut;
        private ModBusStatus exchangeStatus;
    }
}
