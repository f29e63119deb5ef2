using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace autopilot_control_panel
{
    /// <summary>
    /// Methods called by the Device Management API.
    /// </summary>

    internal sealed class DeviceManagement
    {
        internal const Int32 DBT_DEVICEARRIVAL = 0x8000; // System detected a new device
        internal const Int32 DBT_DEVICEREMOVECOMPLETE = 0x8004; // Device is gone
        internal const Int32 DBT_DEVTYP_DEVICEINTERFACE = 5; // Class GUID
        internal const Int32 DBT_DEVTYP_HANDLE = 6; // File system handle
        internal const Int32 DEVICE_NOTIFY_ALL_INTERFACE_CLASSES = 0x00000004;
        internal const Int32 DEVICE_NOTIFY_SERVICE_HANDLE = 1;
        internal const Int32 DEVICE_NOTIFY_WINDOW_HANDLE = 0;
        internal const Int32 WM_DEVICECHANGE = 0x0219; // Device change event
        /// <summary>
        /// This is the byte size of the friendly-name buffer: 1024 bytes hold up to 511 UTF-16
        /// characters plus the terminator.
        /// </summary>
        private const Int32 BUFFER_SIZE = 1024;
        private const Int32 DIGCF_DEFAULT = 0x00000001; // only valid with DIGCF_DEVICEINTERFACE
        private const Int32 DIGCF_PRESENT = 0x00000002;
        private const Int32 DIGCF_ALLCLASSES = 0x00000004;
        private const Int32 DIGCF_PROFILE = 0x00000008;
        private const Int32 DIGCF_DEVICEINTERFACE = 0x00000010;
        private const Int32 INVALID_HANDLE_VALUE = -1;

        // ***** API declarations *****

        [DllImport(@"user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
        internal static extern IntPtr RegisterDeviceNotification(
            IntPtr hRecipient,
            IntPtr NotificationFilter,
            Int32 Flags);

        /// <summary>
        /// Passing the first element by ref gives the native side the start of the array, so
        /// ClassGuidArraySize must not exceed the array length.
        /// </summary>
        [DllImport(@"setupapi.dll", SetLastError = true)]
        private static extern Boolean SetupDiClassGuidsFromName(
            String ClassName,
            ref Guid ClassGuidArray1stItem,
            UInt32 ClassGuidArraySize,
            out UInt32 RequiredSize);

        [DllImport(@"setupapi.dll", SetLastError = true)]
        internal static extern Int32 SetupDiCreateDeviceInfoList(
            ref Guid ClassGuid,
            Int32 hwndParent);

        [DllImport(@"setupapi.dll", SetLastError = true)]
        internal static extern Int32 SetupDiDestroyDeviceInfoList(
        IntPtr DeviceInfoSet);

        /// <summary>
        /// Returns false once MemberIndex passes the last interface, which is how
        /// FindDeviceFromGuid ends its loop.
        /// </summary>
        [DllImport(@"setupapi.dll", SetLastError = true)]
        internal static extern Boolean SetupDiEnumDeviceInterfaces(
            IntPtr DeviceInfoSet,
            IntPtr DeviceInfoData,
            ref Guid InterfaceClassGuid,
            Int32 MemberIndex,
            ref SP_DEVICE_INTERFACE_DATA DeviceInterfaceData);

        [DllImport(@"setupapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern IntPtr SetupDiGetClassDevs(
            ref Guid ClassGuid,
            IntPtr Enumerator,
            IntPtr hwndParent,
            Int32 Flags);

        /// <summary>
        /// Called twice: first with a zero buffer and size 0 to learn RequiredSize, then with a
        /// buffer of that size.
        /// </summary>
        [DllImport(@"setupapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern Boolean SetupDiGetDeviceInterfaceDetail(
            IntPtr DeviceInfoSet,
            ref SP_DEVICE_INTERFACE_DATA DeviceInterfaceData,
            IntPtr DeviceInterfaceDetailData,
            Int32 DeviceInterfaceDetailDataSize,
            ref Int32 RequiredSize,
            IntPtr DeviceInfoData);

        /// <summary>
        /// Takes the handle returned by RegisterDeviceNotification.
        /// </summary>
        [DllImport(@"User32.dll", SetLastError = true)]
        internal static extern Boolean UnregisterDeviceNotification(IntPtr Handle);

        [DllImport(@"setupapi.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
        private static extern Boolean SetupDiGetDeviceRegistryProperty(
            IntPtr DeviceInfoSet,
            ref SP_DEVINFO_DATA DeviceInfoData,
            UInt32 Property,
            out UInt32 PropertyRegDataType,
            Byte[] PropertyBuffer,
            UInt32 PropertyBufferSize,
            out UInt32 RequiredSize);

        /// <summary>
        /// Declared as Int32 rather than Boolean, so callers test against 0. Zero means MemberIndex
        /// is past the last device.
        /// </summary>
        [DllImport(@"setupapi.dll")]
        private static extern Int32 SetupDiEnumDeviceInfo(
            IntPtr DeviceInfoSet,
            Int32 MemberIndex,
            ref SP_DEVINFO_DATA DeviceInterfaceData);

        // ***** Structures used with API calls *****

        internal struct SP_DEVICE_INTERFACE_DATA
        {
            /// <summary>
            /// cbSize must be set to Marshal.SizeOf before each call. The IntPtr makes this 28
            /// bytes in a 32-bit process and 32 bytes in a 64-bit one.
            /// </summary>
            internal Int32 cbSize;
            internal Guid InterfaceClassGuid;
            internal Int32 Flags;
            internal IntPtr Reserved;
        }
        /// <summary>
        /// This variant gives the name a fixed 255-character array so the marshaler can copy the
        /// name out.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        internal class DEV_BROADCAST_DEVICEINTERFACE_1
        {
            internal Int32 dbcc_size;
            internal Int32 dbcc_devicetype;
            internal Int32 dbcc_reserved;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16, ArraySubType = UnmanagedType.U1)]
            internal Byte[] dbcc_classguid;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 255)]
            internal Char[] dbcc_name;
        }
        /// <summary>
        /// Here dbcc_name as one Int16 only marks where the variable-length name starts; just the
        /// fixed part is described.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal class DEV_BROADCAST_DEVICEINTERFACE
        {
            internal Int32 dbcc_size;
            internal Int32 dbcc_devicetype;
            internal Int32 dbcc_reserved;
            internal Guid dbcc_classguid;
            internal Int16 dbcc_name;
        }
        /// <summary>
        /// This is the common prefix of every broadcast structure, and it holds the device type and
        /// total size.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal class DEV_BROADCAST_HDR
        {
            internal Int32 dbch_size;
            internal Int32 dbch_devicetype;
            internal Int32 dbch_reserved;
        }
        internal struct SP_DEVINFO_DATA
        {
            internal Int32 cbSize;
            internal Guid ClassGuid;
            internal Int32 DevInst;
            internal Int32 Reserved;
        }
        /// Registry Property 
        private enum SPDRP : int
        {
            /// Device Description 
            DEVICEDESC = 0x00000000, // DeviceDesc (R/W)
            /// Hardware ID 
            HARDWAREID = 0x00000001, // HardwareID (R/W)
            /// Compatible IDs 
            COMPATIBLEIDS = 0x00000002, // CompatibleIDs (R/W)
            /// Nt Device Path 
            NTDEVICEPATHS = 0x00000003, // NTDeviceStrings (R/W)
            /// Service 
            SERVICE = 0x00000004, // Service (R/W)
            /// Configuration 
            CONFIGURATION = 0x00000005, // ConfigFlags (R/W)
            /// Configuration Vector 
            CONFIGURATIONVECTOR = 0x00000006, // ConfigFlags (R/W)
            /// Class 
            CLASS = 0x00000007, // Class Name(R/W)
            /// Class GUID 
            CLASSGUID = 0x00000008, // Class GUID (R/W)
            /// Driver 
            DRIVER = 0x00000009, // Driver (R/W)
            /// Config Flags 
            CONFIGFLAGS = 0x0000000A, // ConfigFlags (R/W)
            /// Mfg 
            MFG = 0x0000000B, // Mfg (R/W)
            /// Friendly Name 
            FRIENDLYNAME = 0x0000000C, // FriendlyName (R/W)
            /// Location Information 
            LOCATION_INFORMATION = 0x0000000D, // LocationInformation (R/W)
            /// Physical Device Object Name 
            PHYSICAL_DEVICE_OBJECT_NAME = 0x0000000E, // PhysicalDeviceObjectName (R)
            /// Capabilities 
            CAPABILITIES = 0x0000000F, // Capabilities  (R)
            /// Ui Number 
            UI_NUMBER = 0x00000010, // UiNumber (R)
            /// Upper Filters 
            UPPERFILTERS = 0x00000011, // UpperFilters (R/W)
            /// Lower Filters 
            LOWERFILTERS = 0x00000012, // LowerFilters (R/W)
            /// Maximum Property 
            MAXIMUM_PROPERTY = 0x00000013,
        }

        // ***** DeviceInfo methods *****

        // Checks whether the device named in a WM_DEVICECHANGE message
        // matches the given device path name.
        internal Boolean DeviceNameMatch(
            Message m,
            String mydevicePathName)
        {

            // The LParam parameter of Message is a pointer to a DEV_BROADCAST_HDR structure.

            try
            {
                
                DEV_BROADCAST_DEVICEINTERFACE_1 devBroadcastDeviceInterface = new DEV_BROADCAST_DEVICEINTERFACE_1();
                DEV_BROADCAST_HDR devBroadcastHeader = new DEV_BROADCAST_HDR();
                Int32 stringSize = 0;
                // Only the header is read first, because its dbch_devicetype decides which layout
                // follows. m.LParam must point to a broadcast header, as it does for device
                // arrival and removal messages.
                Marshal.PtrToStructure(m.LParam, devBroadcastHeader);

                // The dbcc_name parameter of devBroadcastDeviceInterface contains the device name.
                // Compare it with the Device path name that was received.

                if (devBroadcastHeader.dbch_devicetype == DBT_DEVTYP_DEVICEINTERFACE)
                {

                    // The name takes 2 bytes per character after the 32 bytes subtracted. For
                    // example, a dbch_size of 100 gives (100 - 32) / 2 = 34 characters, and
                    // integer division drops an odd byte.
                    stringSize = Convert.ToInt32((devBroadcastHeader.dbch_size - 32) / 2);

                    // The dbcc_name parameter of devBroadcastDeviceInterface contains the device name.

                    devBroadcastDeviceInterface.dbcc_name = new Char[stringSize + 1];

                    // The full structure is read only after the header confirms the interface
                    // type, since other device types have a different layout after the header.
                    Marshal.PtrToStructure(m.LParam, devBroadcastDeviceInterface);

                    // Only the first stringSize characters are kept, and they are compared with
                    // mydevicePathName ignoring case.
                    String deviceNameString = new String(devBroadcastDeviceInterface.dbcc_name, 0, stringSize);


                    // Compare the device path from WM_DEVICECHANGE with the device path name
                    // that was passed in.
                    if (String.Compare(deviceNameString, mydevicePathName, true) == 0)
                    {

                        return true;
                    }
                    else
                    {
                        // The device is not one that we're interested in.
                        return false;
                    }
                }
                // Other device types, such as DBT_DEVTYP_HANDLE, never match.
                return false;
            }
            catch (Exception ex)
            {
                // A bare throw rethrows with the original stack trace.
                throw;
            }
        }

        // Takes a GUID and returns the device path names of attached devices that match
        // the GUID, if any.

        internal Boolean FindDeviceFromGuid(Guid myGuid, ref String[] devicePathName)
        {

            // Names are stored at devicePathName[memberIndex], so the caller must pass an array
            // with a slot for every matching interface. Slots that are not written keep their old
            // contents.
            Int32 bufferSize = 0;
            IntPtr detailDataBuffer = (System.IntPtr)0;
            Boolean deviceFound;
            IntPtr deviceInfoSet = new IntPtr();
            Boolean lastDevice = false;
            Int32 memberIndex = 0;
            SP_DEVICE_INTERFACE_DATA mDeviceInterfaceData = new SP_DEVICE_INTERFACE_DATA();
            
            // DIGCF_PRESENT limits the set to attached devices, and DIGCF_DEVICEINTERFACE makes
            // myGuid an interface class.
            try
            {

                // Get access to all the installed devices 
                deviceInfoSet = SetupDiGetClassDevs(
                    ref myGuid,
                    (System.IntPtr)0,
                    (System.IntPtr)0,
                    DIGCF_PRESENT | DIGCF_DEVICEINTERFACE);

                deviceFound = false;

                memberIndex = 0;

                mDeviceInterfaceData.cbSize = Marshal.SizeOf(mDeviceInterfaceData);
                
                // The loop stops at the first failed enumeration; with no devices it returns false
                // after one pass.
                do
                {
                    // Get the device interface at memberIndex for our Guid
                    Boolean success = SetupDiEnumDeviceInterfaces(
                        deviceInfoSet,
                        (System.IntPtr)0,
                        ref myGuid,
                        memberIndex,
                        ref mDeviceInterfaceData);

                    // Check to ensure we have found one... exit if not...
                    if (!success)
                    {
                        // There are no more devices in the device array!
                        lastDevice = true;
                    }
                    else
                    {
                        // Get the buffer size needed for the device interface detail
                        success = SetupDiGetDeviceInterfaceDetail(
                            deviceInfoSet,
                            ref mDeviceInterfaceData,
                            (System.IntPtr)0,
                            0,
                            ref bufferSize,
                            (System.IntPtr)0);

                        // Allocate a buffer to hold the DEVICE_INTERFACE_DETAIL_DATA
                        // structure.
                        detailDataBuffer = Marshal.AllocHGlobal(bufferSize);

                        // Store cbSize in the first bytes of the array, The number of bytes varies
                        // with 32- and 64-bit systems.
                        Marshal.WriteInt32(
                            detailDataBuffer,
                            (IntPtr.Size == 4) ? (4 + Marshal.SystemDefaultCharSize) : 8);

                        // Get the device interface detail data
                        success = SetupDiGetDeviceInterfaceDetail(
                           deviceInfoSet,
                           ref mDeviceInterfaceData,
                           detailDataBuffer,
                            bufferSize,
                           ref bufferSize,
                           (System.IntPtr)0);

                        // Skip over cbsize (4 bytes) to get the address of the devicePathName.
                        IntPtr pDevicePathName = new IntPtr(detailDataBuffer.ToInt64() + 4);

                        // Get the String containing the devicePathName.
                        devicePathName[memberIndex] = Marshal.PtrToStringAuto(pDevicePathName);
                        deviceFound = true;

                        // A new buffer is allocated for every interface, so each one is freed
                        // inside the loop.
                        Marshal.FreeHGlobal(detailDataBuffer);
                        // This is zeroed so the finally block does not free the same buffer again.
                        detailDataBuffer = (IntPtr)0;
                    }

                    // Move to the next Dev ce Info in the memberIndex list
                    memberIndex = memberIndex + 1;

                }// Loop through that list until there are no more devices
                while (!((lastDevice == true)));

                // Return a bool if we found something
                return deviceFound;
            }

            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                // Free the DeviceInfoSet returned by SetupDiGetClassDevs() and 
                // the buffer returned by SetupDiGetDeviceInterfaceDetail
                if (detailDataBuffer != (IntPtr)0)
                {
                    // A buffer is still held here only if an exception came between allocation and
                    // the in-loop free.
                    Marshal.FreeHGlobal(detailDataBuffer);
                }
                if (deviceInfoSet != (IntPtr)0)
                {
                    SetupDiDestroyDeviceInfoList(deviceInfoSet);
                }
            }
        }



        // Get Guids by class name provided
        public static Guid[] GetClassGUIDs(string className)
        {
            // Two-call pattern: learn the count, then fetch all the GUIDs.
            uint requiredSize = 0;

            // First get the required buffer size:
            Guid[] GuidArray = new Guid[1];
            var result = SetupDiClassGuidsFromName(
                className,
                ref GuidArray[0],
                1,
                out requiredSize);

            if (!result)
            {
                // Win32Exception without arguments reads Marshal.GetLastWin32Error, which
                // SetLastError = true preserves.
                throw new System.ComponentModel.Win32Exception();
            }
            // The array is only regrown when the class name maps to more than one GUID.
            if (1 < requiredSize)
            {
                GuidArray = new Guid[requiredSize];
                // get the GUID objects:
                SetupDiClassGuidsFromName(
                    className,
                    ref GuidArray[0],
                    requiredSize,
                    out requiredSize);
            }
            // A name that matches no class gives no GUID.
            Array.Resize(ref GuidArray, (int)requiredSize);

            return GuidArray;
        }


        /// Gets the friendly names for devices in the specified device class.
        /// <returns>An array of the device's friendly names.</returns>
        /// <remarks>If no devices are found, a zero-sized array is returned.</remarks>
        public static string[] GetFriendlyNames(Guid guid)
        {
            // Room for 128 names, doubled when full; the array is trimmed to the number found at
            // the end.
            var friendly_names = new string[128];
            int counter = 0;
            // 0x2 | 0x8 is DIGCF_PRESENT | DIGCF_PROFILE, so guid is a setup class here, not an
            // interface class.
            IntPtr dev_info = SetupDiGetClassDevs(
                ref guid, IntPtr.Zero, IntPtr.Zero, 0x00000002 | 0x00000008);
            // ToInt64 makes the -1 comparison work for both 32- and 64-bit handles.
            if (dev_info.ToInt64() != INVALID_HANDLE_VALUE)
            {
                try
                {
                    for (int i = 0; ; i++)
                    {
                        var dev_info_data = new SP_DEVINFO_DATA();
                        // cbSize is set on each fresh structure before enumeration.
                        dev_info_data.cbSize = Marshal.SizeOf(dev_info_data);
                        if (SetupDiEnumDeviceInfo(dev_info, i, ref dev_info_data) == 0)
                        {
                            // no more devices in the device information set
                            break;
                        }
                        uint dataType;
                        var buffer = new byte[BUFFER_SIZE];
                        uint requiredSize;
                        // Devices without a friendly name fail this call and are skipped without
                        // advancing counter. On success requiredSize counts the 2-byte terminator: a
                        // 4-character name gives 10 bytes, of which 8 are decoded.
                        if (SetupDiGetDeviceRegistryProperty(
                            dev_info,
                            ref dev_info_data,
                            (uint)SPDRP.FRIENDLYNAME,
                            out dataType,
                            buffer,
                            BUFFER_SIZE,
                            out requiredSize))
                        {
                            // The Unicode chars include a terminating '\0', so subtract 1.
                            var friendlyName = Encoding.Unicode.GetString(buffer, 0, (Int32)requiredSize - 2);
                            if (counter == friendly_names.Length)
                                Array.Resize(ref friendly_names, counter * 2);
                            friendly_names[counter] = String.Copy(friendlyName);
                            counter = counter + 1;
                        }
                    }
                }
                finally
                {
                    // The set is destroyed only when a valid handle was returned.
                    SetupDiDestroyDeviceInfoList(dev_info);
                }
            }
            // With no devices, or an invalid handle, this yields a zero-length array.
            Array.Resize(ref friendly_names, counter);
            return friendly_names;
        }
    }

}
