/*
 * Gives raw, 512-byte-sector access to a Windows drive, volume or file through kernel32 handles,
 * plus static helpers that query disk geometry, device numbers and media serial numbers, and lock
 * or dismount volumes. A constructor opens one handle into HDevice and fixes a sector offset.
 * Every read and write adds that offset, turns the sector number into a byte offset, moves the
 * file pointer with SetFilePointer, then calls ReadFile or WriteFile. OS starts as "Win98" and
 * becomes "WinXP" only on the paths that open a device or file, and two overloads do nothing
 * unless it is "WinXP". The static geometry and device-number queries open and close their own
 * handle, while the lock and dismount helpers act on a handle the caller passes in.
 */
using System;
using System.Runtime.InteropServices;

namespace WindowsInitiate
{
    public class SectorReader
    {
        /// <summary>
        /// Win32 access, share, creation and flag values passed to CreateFile; OpenExisting is used
        /// for devices, and CREATE_ALWAYS only for the file path of the file constructor.
        /// </summary>
        const uint GenericRead = 0x80000000;
        const uint GenericWrite = 0x40000000;
        const uint FileShareRead = 0x00000001;
        const uint FileShareWrite = 0x00000002;
        const uint FileFlagDeleteOnClose = 0x04000000;
        const uint FILE_ATTRIBUTE_NORMAL = 0x00000080;
        const uint CREATE_ALWAYS = 2;
        const uint OpenExisting = 3;
        /// <summary>
        /// CreateFile returns -1 on failure; the reads and writes compare HDevice with this before
        /// touching the device, and Dispose stores it after closing.
        /// </summary>
        const int InvalidHandleValue = -1;
        const int FileBegin = 0;
        /// <summary>
        /// Control code for dismounting a volume, used by UnmountDevice with no input or output
        /// buffer.
        /// </summary>
        const int FsctlDismountVolume = 0x00090020;
        /// <summary>
        /// Set only by the file constructor; every other constructor leaves it false.
        /// </summary>
        private readonly bool _isFile;
        /// <summary>
        /// Handles are carried as int throughout the class, so every import that takes or returns a
        /// handle uses int rather than IntPtr.
        /// </summary>
        [DllImport("kernel32", SetLastError = true)]
        static extern int CreateFile(
          string filename,
         uint desiredAccess,
         uint shareMode,
         uint attributes,
         uint creationDisposition,
         uint flagsAndAttributes,
         uint templateFile);

        /// <summary>
        /// The two ReadFile overloads differ only in buffer pointer type, so the byte[] and sbyte[]
        /// readers can pass their pinned arrays directly; overlapped is always 0, so each call
        /// completes before returning.
        /// </summary>
        [DllImport("kernel32", SetLastError = true)]
        unsafe static extern bool ReadFile(
          int hFile,                      // handle to file
          byte* lpBuffer,                 // data buffer
          uint nBytesToRead,              // number of bytes to read
          int* nBytesRead,                // number of bytes read
          int overlapped                 // overlapped buffer
        );

        [DllImport("kernel32", SetLastError = true)]
        unsafe static extern bool ReadFile(
         int hFile,                      // handle to file
         sbyte* lpBuffer,                 // data buffer
         uint nBytesToRead,              // number of bytes to read
         int* nBytesRead,                // number of bytes read
         int overlapped                 // overlapped buffer
       );


        [DllImport("kernel32", SetLastError = true)]
        unsafe static extern bool WriteFile(
                          int hFile,      // handle to file
                          void* lpBuffer,    // data buffer
                          int nBytesToWrite,  // number of bytes to write
                          int* nBytesWritten,  // number of bytes written
                          int overlapped);  //overlapped
        /// <summary>
        /// Takes the low 32 bits of the byte offset by value and the high 32 bits by pointer, which
        /// lets the readers and writers seek past 4 GiB.
        /// </summary>
        [DllImport("kernel32", SetLastError = true)]
        unsafe static extern void SetFilePointer(
                             int hFile,      // handle to file
                             uint lDistanceToMove,    // bytes to move pointer
                             int* lpDistanceToMoveHigh, // bytes to move pointer
                             int dwMoveMethod);  // starting point

        [DllImport("kernel32", SetLastError = true)]
        static extern void CloseHandle(
                           int handle); // handle to object
        /// <summary>
        /// These DeviceIoControl overloads differ by the output type they marshal: each geometry,
        /// serial-number and device-number query passes its struct by ref with Marshal.SizeOf as
        /// the buffer size.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
        private static extern void DeviceIoControl(int hDevice, uint dwIoControlCode, IntPtr lpInBuffer, uint nInBufferSize, ref DiskGeometry lpOutBuffer, uint nOutBufferSize, ref uint lpBytesReturned, IntPtr lpOverlapped);
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
        private static extern void DeviceIoControl(int hDevice, uint dwIoControlCode, IntPtr lpInBuffer, uint nInBufferSize, ref DISK_GEOMETRY_EX lpOutBuffer, uint nOutBufferSize, ref uint lpBytesReturned, IntPtr lpOverlapped);
        /// <summary>
        /// Native export that receives this instance's raw handle; see
        /// RemoveDestinationDrivePartition.
        /// </summary>
        [DllImport("GeekUDI.dll")]
        private static extern void CleanMBR(int handle);
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
        private static extern bool DeviceIoControl(int hDevice, UInt32 dwIoControlCode, IntPtr
       lpInBuffer0, UInt32 nInBufferSize, IntPtr lpInBuffer1, UInt32 nOutBufferSize, ref UInt32
       lpBytesReturned, IntPtr lpOverlapped);
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
        private static extern int DeviceIoControl(int hDevice, uint dwIoControlCode, IntPtr
       lpInBuffer, uint nInBufferSize, ref MEDIA_SERAL_NUMBER_DATA lpOutBuffer, uint nOutBufferSize, ref uint lpBytesReturned, IntPtr lpOverlapped);
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
        private static extern int DeviceIoControl(int hDevice, uint dwIoControlCode, IntPtr lpInBuffer,
            uint nInBufferSize, ref STORAGE_DEVICE_NUMBER lpOutBuffer, uint nOutBufferSize, ref uint lpBytesReturned, IntPtr lpOverlapped);

        /// <summary>
        /// Pointer-based overloads used by UnmountDevice and LockDevice with null buffers; the int
        /// form takes the int FsctlDismountVolume constant and the uint form takes the uint
        /// FSConstants values.
        /// </summary>
        [DllImport("kernel32", SetLastError = true)]
        public unsafe static extern bool DeviceIoControl(int hDevice, int dwIoControlCode,
           void* lpInBuffer, int nInBufferSize, void* lpOutBuffer, int nOutBufferSize,
           int* lpBytesReturned, int lpOverlapped);

        [DllImport("kernel32", SetLastError = true)]
        public unsafe static extern bool DeviceIoControl(int hDevice, uint dwIoControlCode,
           void* lpInBuffer, int nInBufferSize, void* lpOutBuffer, int nOutBufferSize,
           int* lpBytesReturned, int lpOverlapped);

        public bool IsFile { get { return _isFile; } }

        /// <summary>
        /// Scratch values rewritten by every read and write: the byte offset, its low 32 bits, and
        /// the last ReadFile or WriteFile result. They are instance state shared by all those
        /// calls.
        /// </summary>
        long _tmp64;
        uint _tmpVal;
        bool _testFlag;
        /// <summary>
        /// Raw handle from CreateFile, public so it can be passed to the static handle-based
        /// helpers; -1 after an explicit Dispose.
        /// </summary>
        public int HDevice;
        /// <summary>
        /// A sector count, not bytes, added to every starting sector before it is multiplied by
        /// 512; e.g. offset 2048 and sector 0 give byte offset 1,048,576.
        /// </summary>
        readonly long _partitionStartOffset;

        private bool _alreadyDisposed;
        /// <summary>
        /// Reads and writes that check this value skip the device unless it is "WinXP". The floppy
        /// and file constructors and Initilize set that value.
        /// </summary>
        public string OS = "Win98";
        /// <summary>
        /// Opens the drive through Initilize and records a partition start, so callers address
        /// sectors relative to that partition.
        /// </summary>
        public SectorReader(String driveName, long partitionStartOffset)
        {
            _isFile = false;
            Initilize(driveName);
            _partitionStartOffset = partitionStartOffset;
        }

        /// <summary>
        /// Runs only if Dispose() did not suppress finalization, and closes whatever HDevice holds
        /// at that time.
        /// </summary>
        ~SectorReader()
        {
            // Clean up unmanaged resources, such as file handles.
            CloseHandle(HDevice);
        }
        /// <summary>
        /// for releasing resources for this object
        /// </summary>
        public void Dispose(bool explicitCall)
        {
            // With explicitCall true the handle is closed and replaced with -1, so later reads and
            // writes fail the InvalidHandleValue check and return null or -1; with false nothing
            // is closed, but the object is still marked disposed.
            if (!_alreadyDisposed)// if false
            {
                if (explicitCall) // if true
                {
                    try
                    {
                        CloseHandle(HDevice);
                        GC.SuppressFinalize(HDevice);
                        HDevice = InvalidHandleValue;
                    }
                    catch
                    {
                        // If closing throws, the method returns before setting the flag, so a
                        // later Dispose call tries again.
                        return;
                    }
                }
            }

            _alreadyDisposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            // Dispose(true) has already closed the handle, so the finalizer is stopped from
            // closing it a second time.
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Opens a floppy drive as \\.\ plus driveName with read and write access and no partition
        /// offset; for any other device type nothing is opened, leaving HDevice at 0 and OS at
        /// "Win98".
        /// </summary>
        public SectorReader(string driveName, DevicesType currentDevice)
        {
            if (currentDevice == DevicesType.FloppyDrive)
            {
                _isFile = false;
                string driveLetter = "\\\\.\\" + driveName;

                OS = "WinXP";
                HDevice = CreateFile(driveLetter, GenericRead | GenericWrite, FileShareRead | FileShareWrite, 0, OpenExisting, 0, 0);
                _partitionStartOffset = 0;
            }
        }
        /// <summary>
        /// Opens the drive through Initilize with no partition offset, so sector numbers are
        /// absolute on the opened device.
        /// </summary>
        public SectorReader(string driveName)
        {
            _isFile = false;
            Initilize(driveName);
            _partitionStartOffset = 0;

        }

        /// <summary>
        /// With isFile false, filePath is opened like a device path (existing, read and write,
        /// shared). OS is set to "WinXP" in both cases, so the OS-checked overloads act.
        /// </summary>
        public SectorReader(string filePath, bool isFile)
        {
            _isFile = isFile;
            OS = "WinXP";
            // When isFile is true, CREATE_ALWAYS truncates or creates the file and opens it
            // write-only, so reads through this handle fail.
            HDevice = isFile ?
            CreateFile(filePath, GenericWrite, FileShareWrite, 0, CREATE_ALWAYS, FILE_ATTRIBUTE_NORMAL, 0) :
            CreateFile(filePath, GenericRead | GenericWrite, FileShareRead | FileShareWrite, 0, OpenExisting, 0, 0);
        }

        /// <summary>
        /// Probes for the vwin32 device. When that open fails, it sets OS to "WinXP" and opens
        /// \\.\driveName for shared read and write; when the probe succeeds, no drive handle is
        /// opened and OS stays "Win98".
        /// </summary>
        private void Initilize(string driveName)
        {
            int dh = CreateFile("\\\\.\\vwin32",
                     0, 0, 0, 0,
                     FileFlagDeleteOnClose, 0);

            string driveLetter = "\\\\.\\" + driveName;

            //For Windows NT 
            if (dh == InvalidHandleValue)
            {
                OS = "WinXP";
                HDevice = CreateFile(driveLetter, GenericRead | GenericWrite, FileShareRead | FileShareWrite, 0, OpenExisting, 0, 0);
            }
        }

        /// <summary>
        /// Reads whole sectors into a new byte array and returns null when the handle is -1,
        /// ReadFile fails or anything throws; it does not check OS. Example: sector 10,000,000
        /// gives byte offset 5,120,000,000, split into high 1 and low 825,032,704 for
        /// SetFilePointer.
        /// </summary>
        public unsafe byte[] ReadSector(long startingLogicalSectors, uint numberOfSectors)
        {
            // Sized in uint arithmetic as count times 512, matching the byte count ReadFile is
            // asked for.
            byte[] sector = new byte[numberOfSectors * 512];
            try
            {
                startingLogicalSectors += _partitionStartOffset;
                _testFlag = false;
                if (HDevice != InvalidHandleValue)
                {
                    // Pinning keeps the array from moving while ReadFile writes through the
                    // pointer.
                    fixed (byte* pSector = sector)
                    {
                        _tmp64 = startingLogicalSectors * 512;
                        _tmpVal = (uint)(_tmp64 & 0xFFFFFFFF);
                        int high = (int)(_tmp64 >> 32);
                        SetFilePointer(HDevice, _tmpVal, &high, FileBegin);
                        int bytesRead;
                        _testFlag = ReadFile(HDevice, pSector, 512 * numberOfSectors, &bytesRead, 0);

                        if (!_testFlag)
                        {
                            return null;
                        }
                    }
                }
                else
                    return null;
            }
            catch
            {
                return null;
            }
            return sector;
        }


        /// <summary>
        /// Same seek-and-read as the byte version but into sbyte[], with no exception catch. When
        /// OS is not "WinXP", it returns the zero-filled buffer without reading.
        /// </summary>
        public unsafe sbyte[] ReadSectors(long startingLogicalSectors, uint numberOfSectors)
        {
            startingLogicalSectors += _partitionStartOffset;

            sbyte[] sector = new sbyte[numberOfSectors * 512];
            if (OS != "WinXP")
                return sector;
            _testFlag = false;

            if (HDevice != InvalidHandleValue)
            {
                fixed (sbyte* pSector = sector)
                {
                    _tmp64 = startingLogicalSectors * 512;
                    _tmpVal = (uint)(_tmp64 & 0xFFFFFFFF);
                    int high = (int)(_tmp64 >> 32);
                    SetFilePointer(HDevice, _tmpVal, &high, FileBegin);
                    int bytesRead;
                    _testFlag = ReadFile(HDevice, pSector, 512 * numberOfSectors, &bytesRead, 0);

                    if (!_testFlag)
                    {
                        return null;
                    }
                }
            }
            else
                return null;

            return sector;
        }

        /// <summary>
        /// Reads an exact byte count rather than whole sectors, though the start is still a sector
        /// number. An int constant argument binds to the uint sector-count overload, while an int
        /// variable binds to this long overload.
        /// </summary>
        public unsafe sbyte[] ReadSectors(long startingLogicalSectors, long numberOfBytes)
        {
            startingLogicalSectors += _partitionStartOffset;

            sbyte[] sector = new sbyte[numberOfBytes];
            _testFlag = false;

            if (HDevice != InvalidHandleValue)
            {
                fixed (sbyte* pSector = sector)
                {
                    _tmp64 = startingLogicalSectors * 512;
                    _tmpVal = (uint)(_tmp64 & 0xFFFFFFFF);
                    int high = (int)(_tmp64 >> 32);
                    SetFilePointer(HDevice, _tmpVal, &high, FileBegin);
                    int bytesRead;


                    // numberOfBytes must fit in a uint, because the cast keeps only its low 32
                    // bits.
                    _testFlag = ReadFile(HDevice, pSector, (uint)numberOfBytes, &bytesRead, 0);

                    if (!_testFlag)
                    {
                        return null;
                    }
                }
            }
            else
                return null;

            return sector;
        }

        /// <summary>
        /// Byte-array twin of the byte-count ReadSectors. Like it, it has no OS check and no catch,
        /// so an allocation exception from a negative size reaches the caller.
        /// </summary>
        public unsafe byte[] ReadSector(long startingLogicalSectors, long numberOfBytes)
        {
            startingLogicalSectors += _partitionStartOffset;

            byte[] sector = new byte[numberOfBytes];
            _testFlag = false;

            if (HDevice != InvalidHandleValue)
            {
                fixed (byte* pSector = sector)
                {
                    _tmp64 = startingLogicalSectors * 512;
                    _tmpVal = (uint)(_tmp64 & 0xFFFFFFFF);
                    int high = (int)(_tmp64 >> 32);
                    SetFilePointer(HDevice, _tmpVal, &high, FileBegin);
                    int bytesRead;


                    _testFlag = ReadFile(HDevice, pSector, (uint)numberOfBytes, &bytesRead, 0);

                    if (!_testFlag)
                    {
                        return null;
                    }
                }
            }
            else
                return null;
            return sector;
        }

        /// <summary>
        /// Writes the whole buffer starting at the given sector and returns the bytes written, or
        /// -1 when the handle is -1 or WriteFile fails; it does not check OS. The buffer length is
        /// passed as is, whether or not it is a multiple of 512.
        /// </summary>
        public unsafe int WriteSector(long startingLogicalSector, byte[] buffer)
        {
            startingLogicalSector += _partitionStartOffset;


            int write = 0;
            _testFlag = false;

            if (HDevice != InvalidHandleValue)
            {
                fixed (byte* tmpBuff = buffer)
                {

                    _tmp64 = startingLogicalSector * 512;
                    _tmpVal = (uint)(_tmp64 & 0xFFFFFFFF);
                    int high = (int)(_tmp64 >> 32);
                    SetFilePointer(HDevice, _tmpVal, &high, FileBegin);

                    // buffer.Length is read directly, so a null buffer throws here rather than
                    // returning -1.
                    _testFlag = WriteFile(HDevice, tmpBuff, buffer.Length, &write, 0);
                    if (!_testFlag)
                        return -1;
                }
            }
            else
                return -1;
            return (write);

        }

        /// <summary>
        /// Same as the byte version for sbyte[] data, except that it returns 0 without writing when
        /// OS is not "WinXP"; so 0 can mean skipped, while -1 means failure.
        /// </summary>
        public unsafe int WriteSector(long startingLogicalSector, sbyte[] buffer)
        {
            startingLogicalSector += _partitionStartOffset;


            int write = 0;
            if (OS != "WinXP")
                return write;

            _testFlag = false;

            if (HDevice != InvalidHandleValue)
            {
                fixed (sbyte* tmpBuff = buffer)
                {

                    _tmp64 = startingLogicalSector * 512;
                    _tmpVal = (uint)(_tmp64 & 0xFFFFFFFF);
                    int high = (int)(_tmp64 >> 32);
                    SetFilePointer(HDevice, _tmpVal, &high, FileBegin);

                    _testFlag = WriteFile(HDevice, tmpBuff, buffer.Length, &write, 0);
                    if (!_testFlag)
                        return -1;
                }
            }
            else
                return -1;

            return (write);

        }

        /// <summary>
        /// Returns the Count value under the disk driver's Enum registry key, or -1 when that key
        /// can't be opened. An absent or non-numeric Count throws out of this method.
        /// </summary>
        public static int TotalNumberofDrive()
        {
            System.Security.Permissions.RegistryPermission reg = new System.Security.Permissions.RegistryPermission(System.Security.Permissions.RegistryPermissionAccess.Read, @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\disk\Enum");

            reg.AddPathList(System.Security.Permissions.RegistryPermissionAccess.Read, @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\disk\Enum");

            Microsoft.Win32.RegistryKey reg1 = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\disk\Enum");
            if (reg1 != null)
                using (reg1)
                    return int.Parse(reg1.GetValue("Count").ToString());
            return -1;
        }

        #region "GetDriveInfo Method"
        /// <summary>
        /// Fills hdi for \\.\PhysicalDriveN from two queries. Cylinders, tracks, sectors per track,
        /// media type and bytes per sector come from the basic geometry, while Size and
        /// TotalNumberOfSector come from the extended query's DiskSize. Any exception is swallowed,
        /// and the handle is closed afterwards.
        /// </summary>
        public static unsafe void GetDriveInfo(int driveIndex, ref FullDriveInfo hdi)
        {
            uint pBytesReturned = 0;
            string sDrive;
            sDrive = "\\\\.\\PhysicalDrive" + driveIndex;
            if ((sDrive == null))
                return;

            DiskGeometry pdg;
            pdg = new DiskGeometry();

            int dh = CreateFile(sDrive, GenericRead | GenericWrite, FileShareRead | FileShareWrite, 0, OpenExisting, 0, 0);
            try
            {

                DeviceIoControl(dh, FSConstants.IoctlDiskGetDriveGeometry, IntPtr.Zero, 0, ref pdg, (uint)Marshal.SizeOf(typeof(DiskGeometry)), ref pBytesReturned, IntPtr.Zero);

                DISK_GEOMETRY_EX pdexg;
                pdexg = new DISK_GEOMETRY_EX();

                DeviceIoControl(dh, FSConstants.IOCTL_DISK_GET_DRIVE_GEOMETRY_EX, IntPtr.Zero, 0, ref pdexg, (uint)Marshal.SizeOf(typeof(DISK_GEOMETRY_EX)), ref pBytesReturned, IntPtr.Zero);

                hdi.SectorsPerTrack = pdg.SectorsPerTrack.ToString();
                hdi.Size = pdexg.DiskSize.QuadPart.ToString();
                hdi.TotalCylinders = pdg.Cylinders.ToString();
                // Divides by a fixed 512, whatever BytesPerSector reports; e.g. DiskSize
                // 500,107,862,016 gives 976,773,168.
                hdi.TotalNumberOfSector = pdexg.DiskSize.QuadPart / 512;
                hdi.Index = driveIndex;
                hdi.MediaType = pdg.MediaType.ToString();
                hdi.BytesPerSector = pdg.BytesPerSector.ToString();
                hdi.TracksPerCylinder = pdg.TracksPerCylinder.ToString();
            }
            catch
            {
            }
            CloseHandle(dh);
        }

        /// <summary>
        /// Variant for a name under \\.\ that uses only the basic geometry. Size is therefore the
        /// cylinder-track-sector product, and Index is left unchanged.
        /// </summary>
        public static unsafe void GetDriveInfo(string partitionName, ref FullDriveInfo hdi)
        {
            uint pBytesReturned = 0;
            string sDrive;
            sDrive = "\\\\.\\" + partitionName;
            if (string.IsNullOrEmpty(sDrive))
                return;

            DiskGeometry pdg;
            pdg = new DiskGeometry();
            int dh = CreateFile(sDrive, GenericRead | GenericWrite, FileShareRead | FileShareWrite, 0, OpenExisting, 0, 0);
            try
            {


                DeviceIoControl(dh, FSConstants.IoctlDiskGetDriveGeometry, IntPtr.Zero, 0, ref pdg, (uint)Marshal.SizeOf(typeof(DiskGeometry)), ref pBytesReturned, IntPtr.Zero);
                hdi.SectorsPerTrack = pdg.SectorsPerTrack.ToString();
                // e.g. 512 bytes, 1024 cylinders, 63 sectors and 255 tracks give 8,422,686,720
                // bytes.
                hdi.Size = (pdg.BytesPerSector * pdg.Cylinders * pdg.SectorsPerTrack * pdg.TracksPerCylinder).ToString();
                hdi.TotalCylinders = pdg.Cylinders.ToString();
                // Dividing the product by BytesPerSector leaves cylinders times tracks times
                // sectors, 16,450,560 in that example.
                hdi.TotalNumberOfSector = (long)((pdg.BytesPerSector * pdg.Cylinders * pdg.SectorsPerTrack * pdg.TracksPerCylinder) / pdg.BytesPerSector);
                hdi.MediaType = pdg.MediaType.ToString();
                hdi.BytesPerSector = pdg.BytesPerSector.ToString();
                hdi.TracksPerCylinder = pdg.TracksPerCylinder.ToString();
            }
            catch
            {
                return;
            }
            CloseHandle(dh);
        }
        #endregion

        /// <summary>
        /// Passes HDevice unchanged to the native CleanMBR export; nothing here checks the handle
        /// first.
        /// </summary>
        public void RemoveDestinationDrivePartition()
        {
            CleanMBR(HDevice);
        }

        #region "GetDriveSizefuction"
        /// <summary>
        /// Returns the CHS-derived byte size of \\.\PhysicalDriveN, or -1 if an exception occurs.
        /// The first two casts make the whole product 64-bit, and the handle is closed in finally
        /// on both paths.
        /// </summary>
        public static unsafe long GetDriveSize(int driveIndex)
        {
            uint pBytesReturned = 0;
            DiskGeometry pdg;
            pdg = new DiskGeometry();
            int dh = CreateFile("\\\\.\\PhysicalDrive" + driveIndex, GenericRead | GenericWrite, FileShareRead | FileShareWrite, 0, OpenExisting, 0, 0);
            try
            {


                DeviceIoControl(dh, FSConstants.IoctlDiskGetDriveGeometry, IntPtr.Zero, 0, ref pdg, (uint)Marshal.SizeOf(typeof(DiskGeometry)), ref pBytesReturned, IntPtr.Zero);

                return (long)pdg.BytesPerSector * (long)pdg.Cylinders * pdg.SectorsPerTrack * pdg.TracksPerCylinder;

            }
            catch
            {
                return -1;
            }
            finally
            {
                CloseHandle(dh);
            }

        }

        #endregion

        #region "GetDriveSizefuction"
        /// <summary>
        /// Queries the media serial number of \\.\PhysicalDriveN into serialNumber after allocating
        /// its arrays. The handle is closed in finally, while any exception passes on to the
        /// caller.
        /// </summary>
        public static unsafe void GetUsbInfo(ref MEDIA_SERAL_NUMBER_DATA serialNumber, int driveIndex)
        {


            uint bytesReturned = 0;

            serialNumber.Reserved = new uint[2];
            serialNumber.SerialNumberData = new char[1];

            int dh = CreateFile("\\\\.\\PhysicalDrive" + driveIndex, GenericRead | GenericWrite, FileShareRead | FileShareWrite, 0, OpenExisting, 0, 0);

            try
            {
                DeviceIoControl(dh, FSConstants.IoctlStorageGetMediaSerialNumber, IntPtr.Zero, 0, ref serialNumber, (uint)Marshal.SizeOf(typeof(MEDIA_SERAL_NUMBER_DATA)), ref bytesReturned, IntPtr.Zero);
            }
            finally
            {
                CloseHandle(dh);
            }

        }

        /// <summary>
        /// Opens a volume under \\.\ and reads its device and partition numbers; false means only
        /// that the open failed. Otherwise it returns true with values from the struct, which
        /// starts zeroed, so a query that fills nothing yields 0 and 0.
        /// </summary>
        public static bool GetPartitionNumber(string partitionName, ref int partitionNumber, ref int driveNumber)
        {
            uint bytesReturned = 0;

            STORAGE_DEVICE_NUMBER deviceNumber = new STORAGE_DEVICE_NUMBER();
            int dh = CreateFile("\\\\.\\" + partitionName, GenericRead | GenericWrite, FileShareRead | FileShareWrite, 0, OpenExisting, 0, 0);
            if (dh == InvalidHandleValue)
                return false;
            DeviceIoControl(dh, FSConstants.IoctlStorageGetDeviceNumber, IntPtr.Zero, 0, ref deviceNumber, (uint)Marshal.SizeOf(typeof(STORAGE_DEVICE_NUMBER)), ref bytesReturned, IntPtr.Zero);
            partitionNumber = (int)deviceNumber.PartitionNumber;
            driveNumber = (int)deviceNumber.DeviceNumber;
            CloseHandle(dh);
            return true;
        }

        /// <summary>
        /// Runs GetUsbInfo on a local struct and swallows any exception; nothing is returned to the
        /// caller.
        /// </summary>
        public static void GetSerialNumneber(int driveIndex)
        {
            try
            {
                MEDIA_SERAL_NUMBER_DATA msn;
                msn = new MEDIA_SERAL_NUMBER_DATA();


                GetUsbInfo(ref msn, driveIndex);

            }
            catch
            {
            }
        }






        #endregion

        #region "Lock and unlock Device functions"

        /// <summary>
        /// Dismounts the volume behind a handle the caller owns and still has to close; returns
        /// DeviceIoControl's success flag.
        /// </summary>
        public static unsafe bool UnmountDevice(int handle)
        {
            int BytesReturned = 0;

            return DeviceIoControl(handle, FsctlDismountVolume, null, 0, null, 0, &BytesReturned, 0);
        }
        /// <summary>
        /// Requests a volume lock on a caller-owned handle and returns DeviceIoControl's success
        /// flag.
        /// </summary>
        public static unsafe bool LockDevice(int handle)
        {
            int BytesReturned = 0;

            return DeviceIoControl(handle, FSConstants.FsctlLockVolume, null, 0, null, 0, &BytesReturned, 0);
        }
        #endregion

        /// <summary>
        /// Asks the disk driver behind HDevice to refresh its disk properties; the result is
        /// ignored.
        /// </summary>
        public void UpdateDriveInfromatin()
        {
            uint pBytesReturned = 0;
            DeviceIoControl(HDevice, FSConstants.IoctlDiskUpdateProperties, IntPtr.Zero, 0, IntPtr.Zero, 0, ref pBytesReturned, IntPtr.Zero);



        }

        #region "Inner Class"

        /// <summary>
        /// Builds Windows control codes from device type, function, method and access.
        /// </summary>
        internal class FSConstants
        {
            private const uint MethodBuffered = 0;
            private const uint IoctlDiskBase = 0x00000007;
            private const uint FileDeviceFileSystem = 0x00000009;
            private const uint IoctlStorageBase = 0x0000002d;

            private const uint FileAnyAccess = 0x00000000;
            /// <summary>
            /// Packs the fields as deviceType&lt;&lt;16 | access&lt;&lt;14 | function&lt;&lt;2 |
            /// method; e.g. device type 0x2d with function 0x420 gives 0x2D0000 | 0x1080 =
            /// 0x2D1080.
            /// </summary>
            private static uint CtlCode(uint deviceType, int function, uint method, uint access)
            {
                return (uint)((deviceType << 16) | (access << 14) | (function << 2)) | method;
            }
            /// <summary>
            /// Computed once by the static initializer; FsctlLockVolume, for example, is
            /// 9&lt;&lt;16 | 6&lt;&lt;2 = 0x90018.
            /// </summary>
            public static uint IoctlStorageGetMediaSerialNumber = CtlCode(IoctlStorageBase, 0x0304, MethodBuffered, FileAnyAccess);
            public static uint IoctlStorageGetDeviceNumber = CtlCode(IoctlStorageBase, 0x0420, MethodBuffered, FileAnyAccess);
            public static uint IoctlDiskGetDriveGeometry = CtlCode(IoctlDiskBase, 0x0000, MethodBuffered, FileAnyAccess);
            public static uint IoctlDiskUpdateProperties = CtlCode(IoctlDiskBase, 0x0050, MethodBuffered, FileAnyAccess);
            public static uint FsctlLockVolume = CtlCode(FileDeviceFileSystem, 6, MethodBuffered, FileAnyAccess);
            public static uint IOCTL_DISK_GET_DRIVE_GEOMETRY_EX = CtlCode(IoctlDiskBase, 0x0028, MethodBuffered, FileAnyAccess);
        }
        #endregion

    }
}
