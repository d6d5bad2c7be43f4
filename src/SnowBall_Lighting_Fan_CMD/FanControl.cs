/*
 * Declares managed layouts of Windows structures and flag values for the SetupAPI, HID and
 * CreateFile calls, to be marshalled through P/Invoke. The structs keep the native field order and
 * fixed inline sizes, so adding, removing or reordering fields would change their offsets. The
 * static classes in FanControl group access, share, creation and file-flag constants as uint
 * values.
 */
using System;
using System.Runtime.InteropServices;

namespace SnowBall_Lighting_Fan_CMD {
    /// <summary>
    /// ByValTStr stores the name as 255 characters inline rather than as a pointer. Windows expects
    /// dbcc_size to hold the size of the structure being passed.
    /// </summary>
    public struct DEV_BROADCAST_DEVICEINTERFACE {
        public int dbcc_size;
        public int dbcc_devicetype;
        public int dbcc_reserved;
        public Guid dbcc_classguid;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 255)]
        public string dbcc_name; // 255
    }

    /// <summary>
    /// Shared header; dbcc_devicetype tells which larger broadcast structure, such as
    /// DEV_BROADCAST_DEVICEINTERFACE, begins with it.
    /// </summary>
    public struct DEV_BROADCAST_HDR {
        public int dbcc_size;
        public int dbcc_devicetype;
        public int dbcc_reserved;
    }

    /// <summary>
    /// Bit flags meant to be combined with OR; for example, DIGCF_PRESENT | DIGCF_DEVICEINTERFACE =
    /// 0x12.
    /// </summary>
    public enum DIGCF : int {
        DIGCF_DEFAULT = 0x00000001,
        DIGCF_PRESENT = 0x00000002,
        DIGCF_ALLCLASSES = 0x00000004,
        DIGCF_PROFILE = 0x00000008,
        DIGCF_DEVICEINTERFACE = 0x00000010,
    }

    /// <summary>
    /// Size must be set to the structure size before Windows fills in VendorID, ProductID and
    /// VersionNumber.
    /// </summary>
    public struct HIDD_ATTRIBUTES {
        public int Size;
        public UInt16 VendorID;
        public UInt16 ProductID;
        public UInt16 VersionNumber;
    }

    /// <summary>
    /// Reserved is marshalled as exactly 17 UInt16 values inline, keeping the later counts at their
    /// native offsets. The report byte lengths include the report ID byte.
    /// </summary>
    public struct HIDP_CAPS {
        public UInt16 Usage;
        public UInt16 UsagePage;
        public UInt16 InputReportByteLength;
        public UInt16 OutputReportByteLength;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 0x11)]
        public UInt16[] Reserved; // 17
        public UInt16 NumberLinkCollectionNodes;
        public UInt16 NumberInputButtonCaps;
        public UInt16 NumberInputValueCaps;
        public UInt16 NumberInputDataIndices;
        public UInt16 NumberOutputButtonCaps;
        public UInt16 NumberOutputValueCaps;
        public UInt16 NumberOutputDataIndices;
        public UInt16 NumberFeatureButtonCaps;
        public UInt16 NumberFeatureValueCaps;
        public UInt16 NumberFeatureDataIndices;
    }

    /// <summary>
    /// cbSize must be set to the structure size before the structure is passed to SetupAPI.
    /// </summary>
    public struct SP_DEVICE_INTERFACE_DATA {
        public int cbSize;
        public Guid interfaceClassGuid;
        public int flags;
        public IntPtr reserved;
    }
}

namespace FanControl {
    /// <summary>
    /// Pack = 2 places Tag right after the 4-byte Id, at offset 4, and makes the struct 6 bytes
    /// instead of the default 8.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    internal struct PackedPair {
        internal int Id;
        internal short Tag;
    }

    /// <summary>
    /// Single high bits combined with OR; for example, GenericRead | GenericWrite = 0xC0000000.
    /// </summary>
    static class GenericAccess {
        public const uint GenericRead = 0x80000000;
        public const uint GenericWrite = 0x40000000;
        public const uint GenericExecute = 0x20000000;
        public const uint GenericAll = 0x10000000;
    }

    static class ShareMode {
        public const uint ShareRead = 0x00000001;
        public const uint ShareWrite = 0x00000002;
        public const uint ShareDelete = 0x00000004;
    }

    /// <summary>
    /// These are plain values, not bit flags, so exactly one is passed per call.
    /// </summary>
    static class CreationDisposition {
        public const uint CreateNew = 0x00000001;
        public const uint CreateAlways = 0x00000002;
        public const uint OpenExisting = 0x00000003;
        public const uint OpenAlways = 0x00000004;
        public const uint TruncateExisting = 0x00000005;
    }

    /// <summary>
    /// Separate high bits that can be combined with OR and with file attribute values.
    /// </summary>
    static class FileFlags {
        public const uint FileFlagWriteThrough = 0x80000000;
        public const uint FileFlagOverlapped = 0x40000000;
        public const uint FileFlagNoBuffering = 0x20000000;
        public const uint FileFlagRandomAccess = 0x10000000;
        public const uint FileFlagSequentialScan = 0x08000000;
        public const uint FileFlagDeleteOnClose = 0x04000000;
        public const uint FileFlagBackupSemantics = 0x02000000;
        public const uint FileFlagPosixSemantics = 0x01000000;
        public const uint FileFlagOpenReparsePoint = 0x00200000;
        public const uint FileFlagOpenNoRecall = 0x00100000;
        public const uint FileFlagFirstPipeInstance = 0x00080000;
    }
}
