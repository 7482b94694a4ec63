/*
 * Reads the manufacturer, model, revision, serial number and subscriber ID of TAPI line device 0
 * while the object is being constructed, and exposes them as read-only properties. GetDeviceInfo
 * initializes TAPI, negotiates an API version for device 0 and opens that line. It then calls
 * lineGetGeneralInfo twice: first with a bare structure to learn the needed size, then with a
 * buffer of that size. Each string is cut from the buffer using the size and offset pairs stored
 * in LINEGENERALINFO order. If a step fails, every field stays null; if a string is absent, only
 * its own field stays null.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Optimizer
{
    public class DeviceInfo
    {
        /// <summary>
        /// The fields are set only from the constructor and never change afterwards.
        /// </summary>
        private string _manufacture;
        private string _model;
        private string _revision;
        private string _serialNumber;
        private string _subscriberID;

        public string Manufacture
        {
            get { return _manufacture;}
        }
        public string Model
        {
            get { return _model; }
        }
        public string Revision
        {
            get { return _revision; }
        }
        public string SerialNumber
        {
            get { return _serialNumber; }
        }
        public string SubscriberID
        {
            get { return _subscriberID; }
        }


        /// <summary>
        /// All native work runs here, synchronously. TAPI error codes are not passed back, so
        /// callers see a failure only as null properties.
        /// </summary>
        public DeviceInfo()
        {
            GetDeviceInfo();
        }

        /// <summary>
        /// Every failure path returns early, first closing the line and shutting down the TAPI
        /// instance that are open by then, as the last steps do when all succeed.
        /// </summary>
        private void GetDeviceInfo()
        {
            IntPtr hLineApp;
            int numDevs;
            // This is the requested API version, which lineInitializeEx may update through the ref
            // parameter.
            int dwAPIVersion = 0x00020000;

            LINEINITIALIZEEXPARAMS param = new LINEINITIALIZEEXPARAMS();
            // dwTotalSize tells TAPI how large the caller's structure is, and Marshal.SizeOf gives
            // its unmanaged size rather than a managed one.
            param.dwTotalSize = (uint)Marshal.SizeOf(param);
            param.dwNeededSize = param.dwTotalSize;
            param.dwOptions = 0x00000002;
            param.hEvent = IntPtr.Zero;
            param.hCompletionPort = IntPtr.Zero;

            int result = NativeTapi.lineInitializeEx(out hLineApp, IntPtr.Zero, IntPtr.Zero, null, out numDevs, ref dwAPIVersion, ref param);
            if (result != 0) 
                return;

            // Any version between the low and high bounds is accepted for device 0. The agreed
            // version is then used to open that same device.
            int dwAPILowVersion = 0x00010004;
            int dwAPIHighVersion = 0x00020000;
            int negotiatedVersion = 0;
            LINEEXTENSIONID extensionID;

            result = NativeTapi.lineNegotiateAPIVersion( hLineApp, 0, dwAPILowVersion, dwAPIHighVersion, out negotiatedVersion, out extensionID);
            if (result != 0)
            {
                NativeTapi.lineShutdown(hLineApp);
                return;
            }

            IntPtr hLine = IntPtr.Zero;
            result = NativeTapi.lineOpen(hLineApp, 0, out hLine,negotiatedVersion,0,IntPtr.Zero, 0x00000002, 0x00000004, IntPtr.Zero);
            if (result != 0)
            {
                NativeTapi.lineShutdown(hLineApp);
                return;
            }

            // LINEGENERALINFO has thirteen 4-byte ints, so this is 52 bytes. Its first four bytes
            // receive that size, written by BitConverter in the machine's byte order, which
            // becomes dwTotalSize for the call.
            int lineInfoSize = Marshal.SizeOf(typeof(LINEGENERALINFO));
            byte[] bytes = new byte[lineInfoSize];
            byte[] sizeBytes = BitConverter.GetBytes(lineInfoSize);
            for (int i = 0; i < sizeBytes.Length; i++)
                bytes[i] = sizeBytes[i];

            // This first call uses a buffer sized to the bare structure only to learn dwNeededSize
            // at offset 4; if it fails, that field was never filled in.
            result = NativeTapi.lineGetGeneralInfo(hLine, bytes);
            if (result != 0)
            {
                NativeTapi.lineClose(hLine);
                NativeTapi.lineShutdown(hLineApp);
                return;
            }

            // The new buffer is exactly the needed length and records that length in its own
            // dwTotalSize. This leaves room for the fixed part plus the strings stored after it.
            int totalSize = BitConverter.ToInt32(bytes, 4);
            bytes = new byte[totalSize];
            sizeBytes = BitConverter.GetBytes(totalSize);
            for (int i = 0; i < sizeBytes.Length; i++)
                bytes[i] = sizeBytes[i];

            result = NativeTapi.lineGetGeneralInfo(hLine, bytes);
            if (result != 0)
            {
                NativeTapi.lineClose(hLine);
                NativeTapi.lineShutdown(hLineApp);
                return;
            }

            // Each string has a byte size and an offset from the buffer start, read at offsets
            // 12/16, 20/24, 28/32, 36/40 and 44/48. A zero size or offset means the string is
            // absent, so its field stays null.
            int stringSize;
            int stringOffset;

            stringSize = BitConverter.ToInt32(bytes, 12);
            stringOffset = BitConverter.ToInt32(bytes, 16);
            if (stringSize > 0 && stringOffset > 0)
            {
                // Example: a size of 12 at offset 52 decodes bytes 52 to 63 as UTF-16, giving six
                // characters such as "ABCDE\0". Substring then cuts at the first null and keeps
                // "ABCDE".
                _manufacture = Encoding.Unicode.GetString(bytes, stringOffset, stringSize);
                _manufacture = _manufacture.Substring(0, _manufacture.IndexOf('\0'));
            }

            stringSize = BitConverter.ToInt32(bytes, 20);
            stringOffset = BitConverter.ToInt32(bytes, 24);
            if (stringSize > 0 && stringOffset > 0)
            {
                _model = Encoding.Unicode.GetString(bytes, stringOffset, stringSize);
                _model = _model.Substring(0, _model.IndexOf('\0'));
            }

            stringSize = BitConverter.ToInt32(bytes, 28);
            stringOffset = BitConverter.ToInt32(bytes, 32);
            if (stringSize > 0 && stringOffset > 0)
            {
                _revision = Encoding.Unicode.GetString(bytes, stringOffset, stringSize);
                _revision = _revision.Substring(0, _revision.IndexOf('\0'));
            }

            stringSize = BitConverter.ToInt32(bytes, 36);
            stringOffset = BitConverter.ToInt32(bytes, 40);
            if (stringSize > 0 && stringOffset > 0)
            {
                _serialNumber = Encoding.Unicode.GetString(bytes, stringOffset, stringSize);
                _serialNumber = _serialNumber.Substring(0, _serialNumber.IndexOf('\0'));
            }

            stringSize = BitConverter.ToInt32(bytes, 44);
            stringOffset = BitConverter.ToInt32(bytes, 48);
            if (stringSize > 0 && stringOffset > 0)
            {
                _subscriberID = Encoding.Unicode.GetString(bytes, stringOffset, stringSize);
                _subscriberID = _subscriberID.Substring(0, _subscriberID.IndexOf('\0'));
            }
            // The line is closed before TAPI is shut down, which releases handles in the reverse
            // order of their creation.
            NativeTapi.lineClose(hLine);
            NativeTapi.lineShutdown(hLineApp);
        }

        /// <summary>
        /// In these imports, lineGetGeneralInfo comes from cellcore and the rest come from coredll.
        /// GetDeviceInfo treats a zero return from any call as success.
        /// </summary>
        private class NativeTapi
        {
            [DllImport("coredll")]
            public static extern int lineClose(
                            IntPtr hLine);

            [DllImport("cellcore")]
            public static extern int lineGetGeneralInfo(
                            IntPtr hLine,
                            byte[] bytes);

            [DllImport("coredll")]
            public static extern int lineGetAddressCaps(
                            IntPtr hLineApp,
                            int dwDeviceID,
                            int dwAddressID,
                            int dwAPIVersion,
                            int dwExtVersion,
                            byte[] lpAddressCaps);

            [DllImport("coredll")]
            public static extern int lineInitializeEx(
                            out IntPtr lphLineApp,
                            IntPtr hInstance,
                            IntPtr lpfnCallback,
                            string lpszFriendlyAppName,
                            out int lpdwNumDevs,
                            ref int lpdwAPIVersion,
                            ref LINEINITIALIZEEXPARAMS lpLineInitializeExParams);

            [DllImport("coredll")]
            public static extern int lineNegotiateAPIVersion(
                            IntPtr hLineApp,
                            int dwDeviceID,
                            int dwAPILowVersion,
                            int dwAPIHighVersion,
                            out int lpdwAPIVersion,
                            out LINEEXTENSIONID lpExtensionID);

            [DllImport("coredll")]
            public static extern int lineOpen(
                            IntPtr hLineApp,
                            int dwDeviceID,
                            out IntPtr lphLine,
                            int dwAPIVersion,
                            int dwExtVersion,
                            IntPtr dwCallbackInstance,
                            int dwPrivileges,
                            int dwMediaModes,
                            IntPtr lpCallParams);

            [DllImport("coredll")]
            public static extern int lineShutdown(
                            IntPtr hLineApp);
        }

        #region structures

        /// <summary>
        /// This structure is filled as an out parameter by lineNegotiateAPIVersion.
        /// </summary>
        private struct LINEEXTENSIONID
        {
            public IntPtr dwExtensionID0;
            public IntPtr dwExtensionID1;
            public IntPtr dwExtensionID2;
            public IntPtr dwExtensionID3;
        }        

        /// <summary>
        /// Only the marshalled size of 52 bytes is used here, and its field order defines the byte
        /// offsets read in GetDeviceInfo.
        /// </summary>
        private struct LINEGENERALINFO
        {
            public int dwTotalSize;
            public int dwNeededSize;
            public int dwUsedSize;

            public int dwManufacturerSize;
            public int dwManufacturerOffset;

            public int dwModelSize;
            public int dwModelOffset;

            public int dwRevisionSize;
            public int dwRevisionOffset;

            public int dwSerialNumberSize;
            public int dwSerialNumberOffset;

            public int dwSubscriberNumberSize;
            public int dwSubscriberNumberOffset;
        }

        /// <summary>
        /// This structure is passed by ref to lineInitializeEx, with both sizes set to its
        /// marshalled size before the call.
        /// </summary>
        private struct LINEINITIALIZEEXPARAMS
        {
            public uint dwTotalSize;
            public uint dwNeededSize;
            public uint dwUsedSize;
            public uint dwOptions;
            public IntPtr hEvent;
            public IntPtr hCompletionPort;
            public uint dwCompletionKey;
        }

        #endregion
    }
}
