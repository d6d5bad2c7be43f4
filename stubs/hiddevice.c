/* Stand-in for the fan and lighting controller (a Nuvoton MCU on USB HID, vendor 0x0416, product 0x5020,
   serial number A02018061300) and for the Windows calls of setupapi.dll, hid.dll and kernel32.dll that reach
   it, so that the program runs on Linux. src/FanControl.csproj builds this file as kernel32.dll.so, hid.dll.so
   and setupapi.dll.so. The device keeps its state (six zone colours, six fan duties, update mode) in the text
   file that FANCONTROL_DEVICE_STATE names, else in the temp folder; FANCONTROL_DEVICE_UNPLUGGED=1 unplugs it. */
#include <fcntl.h>
#include <stddef.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <uchar.h>
#include <unistd.h>

typedef int32_t BOOL;
typedef uint32_t DWORD;
typedef void *HANDLE;
typedef struct { uint32_t Data1; uint16_t Data2, Data3; uint8_t Data4[8]; } GUID;
typedef struct { DWORD cbSize; GUID InterfaceClassGuid; DWORD Flags; uintptr_t Reserved; } SP_DEVICE_INTERFACE_DATA;
typedef struct { DWORD cbSize; char16_t DevicePath[1]; } SP_DEVICE_INTERFACE_DETAIL_DATA_W;
typedef struct { DWORD Size; uint16_t VendorID, ProductID, VersionNumber; } HIDD_ATTRIBUTES;

#define INVALID_HANDLE_VALUE ((HANDLE)(intptr_t)-1)
#define DIGCF_DEVICEINTERFACE 0x10
#define REPORT_LENGTH 64

static const GUID GUID_DEVINTERFACE_HID = {0x4d1e55b2, 0xf16f, 0x11cf, {0x88, 0xcb, 0x00, 0x11, 0x11, 0x00, 0x00, 0x30}};
static const char16_t DevicePath[] = u"\\\\?\\hid#vid_0416&pid_5020#7&2b1c0a3e&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}";
static const char16_t SerialNumber[] = u"A02018061300";
/* the firmware version in ReadDeviceInfo's layout: 1, 'V', 24, 4, 'S', 1 reads as 1V2404S01 */
static const uint8_t FirmwareVersion[] = {1, 'V', 24, 4, 'S', 1, 0};

/* the state file's values: R,G,B of zones 1..6, duties of fans 1..6, the update-mode flag */
enum { ZONES = 0, DUTIES = 18, UPDATE = 24, VALUES = 25 };
static uint8_t Reply[REPORT_LENGTH];
static int ReplyReady;

/* hid.dll */
void HidD_GetHidGuid(GUID *HidGuid) {
    *HidGuid = GUID_DEVINTERFACE_HID;
}

BOOL HidD_GetAttributes(HANDLE HidDeviceObject, HIDD_ATTRIBUTES *Attributes) {
    Attributes->VendorID = 0x0416;
    Attributes->ProductID = 0x5020;
    Attributes->VersionNumber = 0x0100;
    return HidDeviceObject != INVALID_HANDLE_VALUE;
}

BOOL HidD_GetSerialNumberString(HANDLE HidDeviceObject, void *Buffer, DWORD BufferLength) {
    if(HidDeviceObject == INVALID_HANDLE_VALUE || BufferLength < sizeof SerialNumber)
        return 0;
    memcpy(Buffer, SerialNumber, sizeof SerialNumber);
    return 1;
}

/* setupapi.dll: a device information set holds the number of interfaces it lists, one or none */
HANDLE SetupDiGetClassDevsW(const GUID *ClassGuid, const char16_t *Enumerator, HANDLE hwndParent, DWORD Flags) {
    const char *unplugged = getenv("FANCONTROL_DEVICE_UNPLUGGED");
    DWORD *set = malloc(sizeof *set);
    *set = (Flags & DIGCF_DEVICEINTERFACE) && !memcmp(ClassGuid, &GUID_DEVINTERFACE_HID, sizeof GUID_DEVINTERFACE_HID) && !(unplugged && !strcmp(unplugged, "1"));
    return set;
}

BOOL SetupDiEnumDeviceInterfaces(HANDLE DeviceInfoSet, void *DeviceInfoData, const GUID *InterfaceClassGuid, DWORD MemberIndex, SP_DEVICE_INTERFACE_DATA *DeviceInterfaceData) {
    if(DeviceInterfaceData->cbSize != sizeof *DeviceInterfaceData || MemberIndex >= *(DWORD *)DeviceInfoSet)
        return 0;
    DeviceInterfaceData->InterfaceClassGuid = GUID_DEVINTERFACE_HID;
    DeviceInterfaceData->Flags = 1; /* SPINT_ACTIVE */
    return 1;
}

BOOL SetupDiGetDeviceInterfaceDetailW(HANDLE DeviceInfoSet, SP_DEVICE_INTERFACE_DATA *DeviceInterfaceData, SP_DEVICE_INTERFACE_DETAIL_DATA_W *DeviceInterfaceDetailData, DWORD DeviceInterfaceDetailDataSize, DWORD *RequiredSize, void *DeviceInfoData) {
    DWORD size = offsetof(SP_DEVICE_INTERFACE_DETAIL_DATA_W, DevicePath) + sizeof DevicePath;
    if(RequiredSize)
        *RequiredSize = size;
    if(!DeviceInterfaceDetailData || DeviceInterfaceDetailDataSize < size || DeviceInterfaceDetailData->cbSize != sizeof *DeviceInterfaceDetailData)
        return 0;
    memcpy(DeviceInterfaceDetailData->DevicePath, DevicePath, sizeof DevicePath);
    return 1;
}

BOOL SetupDiDestroyDeviceInfoList(HANDLE DeviceInfoSet) {
    free(DeviceInfoSet);
    return 1;
}

/* kernel32.dll: the device's handle is the state file's descriptor */
HANDLE CreateFileW(const char16_t *FileName, DWORD DesiredAccess, DWORD ShareMode, void *SecurityAttributes, DWORD CreationDisposition, DWORD FlagsAndAttributes, HANDLE TemplateFile) {
    const char *state = getenv("FANCONTROL_DEVICE_STATE"), *temp = getenv("TMPDIR");
    char path[4096];
    size_t i = 0;
    while(FileName[i] && FileName[i] == DevicePath[i])
        i++;
    if(FileName[i] != DevicePath[i])
        return INVALID_HANDLE_VALUE;
    if(!state) {
        snprintf(path, sizeof path, "%s/fancontrol-device.state", temp ? temp : "/tmp");
        state = path;
    }
    int fd = open(state, O_RDWR | O_CREAT, 0644);
    return fd < 0 ? INVALID_HANDLE_VALUE : (HANDLE)(intptr_t)fd;
}

/* takes one output report and keeps the reply that the next ReadFile returns */
BOOL WriteFile(HANDLE File, const uint8_t *Buffer, DWORD NumberOfBytesToWrite, DWORD *NumberOfBytesWritten, void *Overlapped) {
    int fd = (int)(intptr_t)File, state[VALUES], length;
    char text[256], *next = text;
    ssize_t stored = pread(fd, text, sizeof text - 1, 0);
    if(stored < 0 || NumberOfBytesToWrite != REPORT_LENGTH)
        return 0;
    text[stored] = 0;
    for(int i = 0; i < VALUES; i++)
        state[i] = i >= DUTIES && i < UPDATE ? 50 : 0;
    for(int i = 0; i < VALUES && *(next += strcspn(next, "0123456789")); i++)
        state[i] = (int)strtol(next, &next, 10);

    memset(Reply, 0, sizeof Reply);
    ReplyReady = 0;
    switch(Buffer[1] << 8 | Buffer[2]) {
    case 0x2000:
        memcpy(Reply + 1, FirmwareVersion, sizeof FirmwareVersion);
        ReplyReady = 1;
        break;
    case 0x1520:
        for(int n = 0; n < 6; n++)
            Reply[4 + n] = state[DUTIES + n] * 30 / 100;
        ReplyReady = 1;
        break;
    case 0x2100:
        for(int i = 0; i < 18; i++)
            Reply[1 + i] = state[ZONES + i];
        ReplyReady = 1;
        break;
    case 0x1201:
        if(Buffer[53] >= 0x15 && Buffer[53] <= 0x1A)
            for(int c = 0; c < 3; c++)
                state[ZONES + (Buffer[53] - 0x15) * 3 + c] = Buffer[7 + c];
        break;
    case 0x1621:
        for(int n = 1; n <= 6; n++)
            if(Buffer[4 + n] != 0xFF)
                state[DUTIES + n - 1] = Buffer[4 + n];
        break;
    case 0x3000:
        state[UPDATE] = 1;
        break;
    }

    length = snprintf(text, sizeof text, "zones");
    for(int i = 0; i < VALUES; i++)
        length += snprintf(text + length, sizeof text - length, "%s %d", i == DUTIES ? "\nduties" : i == UPDATE ? "\nupdate" : "", state[i]);
    text[length++] = '\n';
    if(ftruncate(fd, 0) < 0 || pwrite(fd, text, length, 0) != length)
        return 0;
    *NumberOfBytesWritten = NumberOfBytesToWrite;
    return 1;
}

BOOL ReadFile(HANDLE File, uint8_t *Buffer, DWORD NumberOfBytesToRead, DWORD *NumberOfBytesRead, void *Overlapped) {
    if(!ReplyReady || NumberOfBytesToRead < REPORT_LENGTH)
        return 0;
    memcpy(Buffer, Reply, REPORT_LENGTH);
    *NumberOfBytesRead = REPORT_LENGTH;
    ReplyReady = 0;
    return 1;
}

BOOL CloseHandle(HANDLE Object) {
    return close((int)(intptr_t)Object) == 0;
}
