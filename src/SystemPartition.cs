/*
 * Builds the application's shared tables of physical drives and partitions and shows the drives in
 * a tree view. LoadDriveAndPartitionInformaiton empties Initiate.AlHardDrives and
 * Initiate.PartitionList and reads the Windows product name. It then merges drive records from WMI
 * with lines written by a native dll, or builds them by drive number when WMI yields none, and
 * finally calls GetPartitionList. That method starts from the list GetPartitions builds, adds
 * floppy drives, updates or inserts partitions from WMI's logical-disk-to-partition links, adds
 * Unallocated records for gaps and sorts the result. Most steps swallow exceptions, so a failing
 * source leaves the lists partly filled instead of ending the load, and the tree methods read the
 * filled lists afterwards.
 */
namespace WindowsInitiate
{

    #region namespace access

    #region directives

    using System;
    using Microsoft.Win32;
    using System.Management;
    using System.IO;
    using System.Text;
    using System.Collections;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using System.Diagnostics;
    
    #endregion
    #endregion

    /// <summary>
    /// The SystemPartition class provides to 
    /// Access partition of all drives.
    /// </summary>
    public class SystemPartition
    {
        #region variables

        /// <summary>
        /// Windows product name read from the registry on each load; FindUnallocatedArea searches
        /// it for VISTA or 2008 to choose the gap margin.
        /// </summary>
        private string _osName;
        /// <summary>
        /// Tree whose first root node receives one child per drive; GetDriveIndex reads those
        /// children back. The ref constructor keeps the caller's tree, and the default constructor
        /// makes a new one of its own.
        /// </summary>
        private TreeView _mTree;
        /// <summary>
        /// Drive count taken once, when the object is created, from SectorReader; the scan that
        /// works without WMI loops over this many indexes, so drives attached after construction
        /// are outside that scan.
        /// </summary>
        private readonly int _numberOfDrives = SectorReader.TotalNumberofDrive();
        /// <summary>
        /// Number of sectors kept free on each side of a gap when FindUnallocatedArea sizes an
        /// Unallocated record: 2048 or 63, set again on every FindUnallocatedArea call.
        /// </summary>
        private int _ReduceVal;

        /// <summary>
        /// Comma-separated lowercase names matched by substring against a lowercased drive model; a
        /// drive whose MediaType is RemovableMedia and whose model contains any of them gets the
        /// camcorder icon. Leading and trailing spaces inside an entry are part of what is matched.
        /// </summary>
        private string _camTypes = "alpa,andor technology,angenieux,argus,arnold & richter,arri,asahi," +
                    "belomo,bolex,bron elektronik,b+w filterfabrik,cambo cambo camera,canham,canon,casio," +
                    "century precision optics,cokin,cooke,cosina,folmer and schwing,franke & heidecke," +
                    "fujifilm,fujinon,goko,gowland,hartblei,hasselblad,holga,hoya,kern,kiev-arsenal,kino precision" +
                    ",kenko,kodak,krasnogorsky mekanicheski zavod,leica,lensbaby,linhof,littmann,lomo,mamiya,marumi," +
                    "megavision,minox,nikon,noblex,olympus,panasonic,panon,pentax,phase one,polaroid,ricoh,rodenstock," +
                    "rollei,ross,samsung,seagull camera,schneider kreuznach,sigma,silvestri,sinar,singh-ray," +
                    "soligor,sony,steinheil,sunpak,tamron,tiffen,tokina,toyo,voigtländer,wratten,wray,zeiss,zenit," +
                    "zorki,zuiko,kyocera,polaroid,ricoh,sanyo,agfa,ansco,atoms,carl braun camera-werk,bronica,contax," +
                    "corfield ltd,coronet camera company,otto berning gmbh.,bell & howell,chinon,david white company," +
                    "ducati,fed,ferrania,franka,graflex,honeywell,ihagee,ilford,keystone,kiron lenses,konica," +
                    "konishiroku,konica minolta,leitz,leidolf,lord,meopta,minolta,micro precision products,miranda,mpp," +
                    "nicca,nimslo,norita,okaya,opl,orion,pentacon,perkinelmer,petri,rectaflex,robot ,steinheil," +
                    "tessina,thornton-pickard,topcon,tokyo optical,tower,vivitar,wollensak,wray,yashica,zenza ," +
                    "adorama,benbo,benro,beseler,billingham bags,bowens,brandess-kalt-aetna,crumpler,cts safe" +
                    " voltage syncs,domke,electra,etsumi,general brand,gitzo,hakuba,hama,harrison & harrison " +
                    "optical engineers inc.,honl,leaf,lowepro,lumopro,manfrotto group,meopta,metz," +
                    "micro precision products,mpp,op/tech usa,panasonic,polaroid,really right stuff,sigma,slik," +
                    "sunpak,srb,tamrac,tiffen,triopo,velbon,vivitar,zing,zoerk";

        /// <summary>
        /// Registry cursor reused during the load: first the Software key under HKEY_LOCAL_MACHINE,
        /// then its Windows NT CurrentVersion subkey; OpenSubKey gives null for a missing key,
        /// which skips the later reads.
        /// </summary>
        private RegistryKey _reg;
        /// <summary>
        /// Native entry point that GetArrayOfDrives calls before reading the data file it expects
        /// this call to leave behind; if the dll cannot be loaded the call throws and the dll drive
        /// list comes back empty.
        /// </summary>
        [DllImport("SysInfo.dll", EntryPoint = "getHardDriveComputerID")]
        private static extern void getHardDriveComputerID();
        [DllImport("SysInfo.dll", EntryPoint = "getHardSize")]
        private static extern void getHardSize();

        #endregion
        #region constructor

        /// <summary>
        /// Shares the caller's tree so that drive nodes added later appear in the control the
        /// caller owns; the ref only passes the reference in and the tree is not replaced.
        /// </summary>
        public SystemPartition(ref TreeView tree)
        {
            _osName = "";
            _mTree = tree;

        }

        #endregion
        #region Constructor

        /// <summary>
        /// Gives the object a tree of its own that no caller can reach; loading the drive and
        /// partition lists does not depend on the tree.
        /// </summary>
        public SystemPartition()
        {
            _osName = "";
            _mTree = new TreeView();
        }

        #endregion
        #region public method

        /// <summary>
        /// Loads the drive and partition information.
        /// Drives are first read through the windows management service; if that finds
        /// no drive, the information written by the native dll is used instead.
        /// </summary>
        public void LoadDriveAndPartitionInformaiton()
        {
            // Both shared lists are emptied first so that repeated loads do not accumulate
            // duplicate drives or partitions; a null list is left as it is.
            if (Initiate.AlHardDrives != null) Initiate.AlHardDrives.Clear();
            if (Initiate.PartitionList != null) Initiate.PartitionList.Clear();
            try
            {
                // ProductName from the Windows NT CurrentVersion key becomes _osName, which
                // FindUnallocatedArea depends on. A missing value makes ToString throw, which ends
                // the whole load in the handler below.
                if (Registry.LocalMachine != null)
                    _reg = Registry.LocalMachine.OpenSubKey("Software", false);
                if (_reg != null)
                    _reg = _reg.OpenSubKey("Microsoft\\Windows NT\\CurrentVersion", false);
                if (_reg != null)
                    _osName = _reg.GetValue("ProductName").ToString();
            }
            catch
            {
                // Any registry failure ends the load here, leaving both lists empty after the
                // clearing above.
                return;
            }
            // The dll lines are read first because both drive paths use them: WMI uses them to
            // correct placeholder models and serials, the other path takes model, serial and size
            // from them by position.
            try
            {
                //Used to get drive info through the native dll; returns an empty list if it is not available.
                ArrayList arr = GetArrayOfDrives();

                //find model and serial info through the management service,
                //if no drive is found there, use the list read from the dll.
                if (!GetDrivesUsingWindowsService(arr))
                {
                    // Reached only when WMI produced no drive at all; this path walks drive
                    // numbers 0 up to the count taken at construction and then appends USB disks.
                    GetDriveWithoutUsingWindowsService(_numberOfDrives, arr);
                }
            }
            catch
            {
            }
            // Partitions are loaded even when drive discovery threw, since the partition list has
            // its own sources; size-based steps then see whatever drives were added.
            try
            {
                GetPartitionList();
               
            }
            catch
            {
               
            }

        }

        #endregion


        #region private method

        #region GetArrayOfDrives

        /// <summary>
        /// Used to get drive model and serial number.
        /// Calls the native dll which stores the information in a data file.
        /// this function reads drive information from that file and returns in
        /// Array of Drives. Every array item represents a drive.
        /// </summary>
        /// <returns></returns>
        private static ArrayList GetArrayOfDrives()
        {
            // Every exit returns this list: empty when the dll or the data file is unavailable,
            // partial if a read fails midway, otherwise one raw line per drive in file order.
            ArrayList arrAllDrives = new ArrayList();
            string data = "";
            StreamReader reader = null;


            // The native call and the file open share one handler, so a missing dll, a failing
            // call or a missing file all end in an empty list. The file is opened by a relative
            // name, so it is looked up in the current directory.
            try
            {
                //call native dll through managed code 
                getHardDriveComputerID();

                //try to open the data file containing required drive information.
                reader = new StreamReader("GeekInfo.dat");

            }
            //if the file could not be opened, end with no drive information
            catch
            {
                //return blank array.
                return arrAllDrives;
            }
            //read drive information from the data file into the arraylist.
            while (data != null)
            {
                // ReadLine returns null at the end of the file, which both skips the Add and ends
                // the loop; a read error returns the lines read so far without reaching the close
                // and delete below.
                try
                {
                    //read data line by line
                    data = reader.ReadLine();

                    //if data not null, then add into arraylist.
                    if (data != null)
                    {
                        //array add into array list.
                        arrAllDrives.Add(data);
                    }
                }
                catch
                {
                    return arrAllDrives;
                }
            }
            //close stream reader.
            reader.Close();


            //delete file to protect data from another reader.
            try
            {
                // The file is removed after every read, so each call depends on the native call
                // writing it again; if the delete fails the lines are still returned.
                File.Delete("GeekInfo.dat");
            }
            catch
            {
                return arrAllDrives;
            }
            //return array.
            return arrAllDrives;
        }

        #endregion
        #region GetDrivesUsingWindowsService

        /// <summary>
        /// Used to get drive model and serial numbers information using win
        /// API managment service. 
        /// this function search for drive information and add into Arraylist.(AlHardDrives in Initiate class)
        /// </summary>
        /// <returns>return true of false depend upon the successfull running of function.</returns>
        protected static bool GetDrivesUsingWindowsService(IList list)
        {
            // Returns false only when the searcher cannot be built or no drive record ended up in
            // the list. The list argument holds the raw dll lines, whose fields at positions 0, 1
            // and 2 are read here as model, serial and drive index.
            ManagementObjectSearcher myDriveInformationCollection;
            try
            {
                //find all drives one by one 
                myDriveInformationCollection = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive");
            }
            catch
            {
                return false;
            }
            // Each Win32_DiskDrive instance becomes one FullDriveInfo appended to
            // Initiate.AlHardDrives; an exception not caught by an inner handler drops that disk
            // and moves on to the next one.
            foreach (ManagementObject myDriveInformation in myDriveInformationCollection.Get())
            {
                try
                {
                    //traverse all drives .

                    //create object of FullDriveInfo structure to store drive information.
                    FullDriveInfo objFullDrive = new FullDriveInfo();

                    // MediaType, BytesPerSector, Index, SectorsPerTrack, TracksPerCylinder and
                    // TotalCylinders have no fallback, so a disk lacking any of them is skipped
                    // entirely.
                    objFullDrive.MediaType = myDriveInformation["MediaType"].ToString();
                    objFullDrive.BytesPerSector = myDriveInformation["BytesPerSector"].ToString();
                    // The parsed Index is what ties this record to the dll lines, to partitions
                    // through ParentDrive and to tree node keys.
                    objFullDrive.Index = int.Parse(myDriveInformation["Index"].ToString());
                    // SectorReader fills the record for the drive with this index; the WMI values
                    // assigned after this call take precedence in the fields they set.
                    SectorReader.GetDriveInfo(objFullDrive.Index, ref objFullDrive);
                    try
                    {
                        objFullDrive.Model = myDriveInformation["Model"].ToString();
                    }
                    catch
                    {
                        // A disk without a Model gets a placeholder such as "Physical Drive 1";
                        // the merge loop below replaces it with the dll model for the same index.
                        objFullDrive.Model = "Physical Drive " + objFullDrive.Index;

                    }
                    objFullDrive.SectorsPerTrack = myDriveInformation["SectorsPerTrack"].ToString();
                    objFullDrive.TracksPerCylinder = myDriveInformation["TracksPerCylinder"].ToString();
                    objFullDrive.TotalCylinders = myDriveInformation["TotalCylinders"].ToString();
                    try
                    {
                        objFullDrive.InterfaceType = myDriveInformation["InterfaceType"].ToString();
                    }
                    catch
                    {
                        objFullDrive.InterfaceType = "None";
                    }

                    try
                    {
                        // PNPDeviceID is stored as the signature and is also the serial source for
                        // USB disks.
                        objFullDrive.Signature = myDriveInformation["PNPDeviceID"].ToString();

                    }
                    catch
                    {
                        objFullDrive.Signature = "None";
                    }

                    try
                    {

                        // USB disks take their serial from the PNPDeviceID text through
                        // Initiate.ParseSerialFromDeviceId; other disks decode the SerialNumber
                        // property as hex first.
                        if (myDriveInformation["InterfaceType"].ToString() == "USB")
                        {
                            //Parsing Serial Info from PNPDeviceID
                            objFullDrive.SerialNumber =
                                Initiate.ParseSerialFromDeviceId(myDriveInformation["PNPDeviceID"].ToString(), myDriveInformation["InterfaceType"].ToString());
                        }
                        else
                        {
                            // SerialNumber is treated as a hex string, turned into bytes, read as
                            // UTF-8, and then every character pair is swapped. For example,
                            // "42414443" gives the bytes of "BADC", which ReverseSerialNumber
                            // turns into "ABCD".
                            try
                            {
                                //Change from Binary to String
                                byte[] SerialNumberByte = GetHexStringBytes(myDriveInformation["SerialNumber"].ToString());
                                //Reverse Word
                                string ss1 = ReverseSerialNumber(Encoding.UTF8.GetString(SerialNumberByte));

                                // A non-empty decoded serial is used. An empty result with no
                                // bytes means the property was not valid hex, so its raw text,
                                // trimmed, is used; an empty result from valid bytes, such as all
                                // spaces, gives "None".
                                if (ss1 != "") objFullDrive.SerialNumber = ss1;
                                else
                                {
                                    if (SerialNumberByte.Length == 0)
                                    {
                                        objFullDrive.SerialNumber = (myDriveInformation["SerialNumber"].ToString()).Trim();
                                    }
                                    else
                                    {
                                        objFullDrive.SerialNumber = "None";
                                    }
                                }
                            }
                            catch
                            {
                                //Parsing Serial Info from PNPDeviceID
                                try
                                {
                                    // Reached when decoding throws, for example on a null
                                    // SerialNumber or when the trimmed text has an odd length and
                                    // ReverseSerialNumber reads past its end; the PNPDeviceID
                                    // parse is tried before settling on "None".
                                    objFullDrive.SerialNumber =
                                        Initiate.ParseSerialFromDeviceId(myDriveInformation["PNPDeviceID"].ToString(), myDriveInformation["InterfaceType"].ToString());
                                }
                                catch
                                {
                                    objFullDrive.SerialNumber = "None";
                                }                                
                            }


                        }
                    }
                    catch
                    {
                        // Covers a missing InterfaceType or PNPDeviceID, so the disk is still
                        // added with "None" as its serial.
                        objFullDrive.SerialNumber = "None";
                    }

                    // Added only after all mandatory fields were read; the list order here is the
                    // WMI enumeration order, and later stages find drives by Index.
                    Initiate.AlHardDrives.Add(objFullDrive);
                }
                catch
                {
                }




            }

            // Merge pass: every WMI drive is compared with every dll line. A line applies when its
            // index field equals the drive's Index; it then replaces a placeholder model and, when
            // the models agree under Initiate.CampareString, supplies the serial.
            for (int iDrive = 0; iDrive < Initiate.AlHardDrives.Count; iDrive++)
            {
                FullDriveInfo driveInfo = (FullDriveInfo)Initiate.AlHardDrives[iDrive];
                for (int i = 0; i < list.Count; i++)
                {
                    // Lines are split on '~'; a line with fewer than three fields or a non-numeric
                    // index throws and is skipped by the empty handler.
                    string[] strValues = ((string)list[i]).Split('~');
                    try
                    {
                        // The placeholder is replaced first, so the model test on the next step
                        // sees the model taken from this same line.
                        if (Initiate.CampareString("Physical Drive", driveInfo.Model) && driveInfo.Index == int.Parse(strValues[2]))
                            driveInfo.Model = strValues[0].TrimStart();

                        // The serial comes from the dll only when model and index both agree, with
                        // the leading spaces of the dll fields removed by TrimStart; a later
                        // matching line overwrites an earlier one.
                        if ((Initiate.CampareString((strValues[0].TrimStart()), driveInfo.Model)) && (driveInfo.Index == int.Parse(strValues[2])))
                        {
                            driveInfo.SerialNumber = strValues[1].TrimStart();
                        }


                        if (driveInfo.SerialNumber != strValues[1].TrimStart())
                        {
                            continue;
                        }
                    }
                    catch
                    {

                    }
                }

                //replace original in drive list
                Initiate.AlHardDrives.RemoveAt(iDrive);
                // The possibly changed record is written back at the same position, keeping the
                // order the WMI scan produced.
                Initiate.AlHardDrives.Insert(iDrive, driveInfo);
            }

            //return according to drive count.
            return !(Initiate.AlHardDrives.Count == 0);
        }

        #endregion
        #region GetDriveWithoutUsingWindowsService

        /// <summary>
        /// Gets the drive without using windows service, used to get drive and seria information.
        /// </summary>
        /// <param name="driveCount">The drive count.</param>
        /// <param name="list">The list.</param>
        private void GetDriveWithoutUsingWindowsService(int driveCount, IList list)
        {

            // The searcher is only consulted when a dll line is missing or malformed for a drive;
            // if it cannot be built this path ends before any drive is added, USB disks included.
            ManagementObjectSearcher searcher = null;
            try
            {

                searcher = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive");
            }
            catch
            {
                return;
            }
            // Walks drive numbers 0 to driveCount - 1, pairing drive i with the i-th dll line and,
            // when needed, the i-th WMI disk; the increment also sets ShowNodeToolTips on the tree
            // on every pass.
            for (int i = 0; i < driveCount; i++, _mTree.ShowNodeToolTips = true)
            {
                FullDriveInfo objFullDrive = new FullDriveInfo();
                // SectorReader supplies the base record for drive number i; the dll line or the
                // WMI data below then fill model, serial and size.
                SectorReader.GetDriveInfo(i, ref objFullDrive);
                try
                {
                    try
                    {

                        // The dll line at position i is taken to describe drive i. Its fifth field
                        // is a sector count turned into bytes at 512 per sector, so " 976773168"
                        // becomes "500107862016".
                        string[] strValues = ((string)list[i]).Split('~');
                        objFullDrive.Size = (long.Parse(strValues[4].Trim()) * 512).ToString();
                        objFullDrive.Model = strValues[0].TrimStart();
                        objFullDrive.SerialNumber = strValues[1].TrimStart();
                    }
                    catch
                    {
                        // Used when there is no line i or it cannot be parsed: the WMI disks are
                        // enumerated again and the one at position n == i supplies the fields,
                        // with Index set to that position rather than to the WMI Index property.
                        int n = 0;
                        foreach (ManagementObject diskDrive in searcher.Get())
                        {
                            if (n == i)
                            {
                                objFullDrive.BytesPerSector = diskDrive["BytesPerSector"].ToString();
                                objFullDrive.Index = n;
                                try
                                {

                                    // A missing MediaType sets both MediaType and SerialNumber to
                                    // "None"; the serial is read again below and overwritten when
                                    // the property is present.
                                    objFullDrive.MediaType = diskDrive["MediaType"].ToString();
                                }
                                catch { objFullDrive.MediaType = objFullDrive.SerialNumber = "None"; }
                                try
                                {
                                    objFullDrive.Model = diskDrive["Model"].ToString();

                                }
                                catch
                                {
                                    // Same placeholder naming as the WMI path, such as "Physical
                                    // Drive 0".
                                    objFullDrive.Model = "Physical Drive " + objFullDrive.Index;

                                }
                                objFullDrive.SectorsPerTrack = diskDrive["SectorsPerTrack"].ToString();
                                try
                                {
                                    objFullDrive.SerialNumber = diskDrive["SerialNumber"].ToString();
                                }
                                catch
                                {
                                    objFullDrive.SerialNumber = "None";
                                }
                                objFullDrive.TotalCylinders = diskDrive["TotalCylinders"].ToString();
                                objFullDrive.TracksPerCylinder = diskDrive["TracksPerCylinder"].ToString();
                            }
                            n++;
                        }
                    }

                }
                catch (Exception ex)
                {
                    // An error outside the inner handlers, including one thrown inside the WMI
                    // fallback, skips this drive entirely; the message only goes to the debug
                    // output.
                    Debug.Write(ex.Message);
                    continue;
                }

                // Drives are appended in number order, with gaps where a drive was skipped.
                Initiate.AlHardDrives.Add(objFullDrive);
            }
            // USB disks are appended after the numbered drives; GetUsbDrive sets only their model
            // and serial.
            GetUsbDrive();
        }

        #endregion        

        #region GetUsbDrive()

        /// <summary>
        /// Gets the USB drives.
        /// </summary>
        private static void GetUsbDrive()
        {
            // Query limited to disks whose InterfaceType is USB; if it cannot be built, the drive
            // list is left unchanged.
            ManagementObjectSearcher searcher;
            try
            {
                searcher = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive WHERE InterfaceType='USB'");
            }
            catch
            {
                searcher = null;
            }
            if (searcher == null) return;

            FullDriveInfo objFullDrive;
            foreach (ManagementObject dd in searcher.Get())
            {
                objFullDrive = new FullDriveInfo();

                // Only Model and a serial parsed from PNPDeviceID are set; geometry, size and
                // Index keep FullDriveInfo's defaults.
                objFullDrive.Model = dd["Model"].ToString();
                try
                {
                    objFullDrive.SerialNumber =
                        Initiate.ParseSerialFromDeviceId(dd["PNPDeviceID"].ToString(), dd["InterfaceType"].ToString());
                }
                catch
                {
                    objFullDrive.SerialNumber = "None";
                }
                Initiate.AlHardDrives.Add(objFullDrive);
            }
        }

        #endregion

        #region ReverseSerialNumber

        /// <summary>
        /// Used to reverse serial number. serial number of an hard is get
        /// combined with extra space, to remove it must be reversed.
        /// </summary>
        /// <param name="serialNumber">The serial number.</param>
        /// <returns>reversed serial number</returns>
        public static string ReverseSerialNumber(string serialNumber)
        {
            // Swaps every pair of characters after trimming, turning "BADC" into "ABCD". The
            // trimmed length must be even, because an odd length makes the last pass read one
            // character past the end and throw.
            serialNumber = serialNumber.Trim();
            StringBuilder raw = new StringBuilder();
            for (int i = 0; i < serialNumber.Length; i = i + 2)
            {
                // String.Format writes the second character of the pair before the first; an empty
                // string skips the loop and returns an empty string.
                raw.Append(String.Format("{0}{1}", serialNumber[i + 1], serialNumber[i]));
            }
            return raw.ToString();
        }

        #endregion

        #region GetDriveIndex

        /// <summary>
        /// Gets the drive model number and serial number and 
        /// return corresponding drive into FullDriveInfo structure.
        /// </summary>
        /// <param name="driveModelNumber">The drive model number.</param>
        /// <returns>FullDriveInfo structure.</returns>
        public static FullDriveInfo GetDrive(string driveModelNumber)
        {
            // Finds a drive by its tree node text, the trimmed model followed by the trimmed
            // serial in parentheses, built the same way as in AddDriveInformationInTreeView. When
            // nothing matches it returns the last drive examined, or a blank record when the list
            // is empty.
            FullDriveInfo FoundDrive = new FullDriveInfo();

            for (int i = 0; i < Initiate.AlHardDrives.Count; i++)
            {
                FoundDrive = (FullDriveInfo)Initiate.AlHardDrives[i];
                //if find corresponding drive, return in object/..
                if (FoundDrive.Model.TrimStart() + " (" + FoundDrive.SerialNumber.TrimStart() + ")" == driveModelNumber) return FoundDrive;
            }
            return FoundDrive;
        }

        /// <summary>
        /// Used to find the index of drive from treeview.
        /// </summary>
        /// <param name="currentDriveNumber">The current drive number.</param>
        /// <returns></returns>
        public int GetDriveIndex(int currentDriveNumber)
        {
            // Maps a drive number to the position of its child under the tree's first root node by
            // resolving each node's text through GetDrive; returns the first position whose drive
            // Index matches, or -1. The tree must have at least one root node.
            for (int i = 0; i < _mTree.Nodes[0].Nodes.Count; i++)
                if (GetDrive(_mTree.Nodes[0].Nodes[i].Text).Index == currentDriveNumber) return i;
            return -1;
        }

        #endregion

        #region GetCurrentPartition

        /// <summary>
        /// Used to get Existing Partition structure. if partition found, return
        /// tha FullPartitionStructure.
        /// </summary>
        /// <param name="stratingSector">The strating sector.</param>
        /// <param name="partitionIndex">Current partition index</param>
        /// <param name="parentDrive">The parent drive.</param>
        /// <param name="isFound">Returns true if partion is found on given drive, on that give sector. else false</param>
        /// <returns>Partition information structure if found otherwise blank structure.</returns>
        public static PartitionInfo GetCurrentPartition(long stratingSector, ref int partitionIndex,
                                                        int parentDrive, ref bool isFound)
        {
            //set isFound fals.
            isFound = false;

            //create blank structure for partition.
            PartitionInfo obj = new PartitionInfo();
            //search all partitions, untill not found.
            for (int i = 0; i < Initiate.PartitionList.Count; i++)
            {
                //get partition structure.
                obj = (PartitionInfo)Initiate.PartitionList[i];

                //compare for starting sector and drive parent index.
                if (obj.StartSector == stratingSector && obj.ParentDrive == parentDrive)
                {
                    //if both are equal then return that structure.
                    partitionIndex = i;

                    // Linear search for the first partition with the same start sector on the same
                    // drive; partitionIndex is written only on a match, so on a miss it keeps the
                    // caller's value and the result is a new blank record.
                    isFound = true;
                    break;
                }
            }
            //if found then, select this partition
            return !isFound ? new PartitionInfo() : obj;
        }
        /// <summary>
        /// Gets the current partition.
        /// </summary>
        /// <param name="startingSector">The starting sector.</param>
        /// <param name="partitionIndex">Index of the partition.</param>
        /// <param name="isFound">if set to <c>true</c> [is found].</param>
        /// <param name="parentIndex">Index of the parent.</param>
        /// <returns></returns>
        private static PartitionInfo GetCurrentPartition(ulong startingSector, ref int partitionIndex, 
            ref bool isFound, int parentIndex)
        {
            //create blank structure for partition.
            PartitionInfo obj = new PartitionInfo();
            //search all partitions, untill not found.
            for (int i = 0; i < Initiate.PartitionList.Count; i++)
            {
                //get partition structure.
                obj = (PartitionInfo)Initiate.PartitionList[i];

                //compare for starting sector and drive parent index.
                if ((long)startingSector == obj.StartSector && parentIndex == obj.ParentDrive)
                {
                    //if both are equal then return that structure.
                    partitionIndex = i;

                    // This overload does not reset isFound before searching, so the caller must
                    // pass it in as false; the unsigned start sector is cast to long for the
                    // comparison.
                    isFound = true;
                    break;
                }
            }
            //if found then, select this partition
            return !isFound ? new PartitionInfo() : obj;

        }
        #endregion

        #region GetParentDriveName(int parentIndex, ref long tempDriveSize, out FullDriveInfo objParentDrive)

        /// <summary>
        /// Returns "Model(Serial)" for the drive whose Index equals parentIndex and sets
        /// tempDriveSize from its Size. When nothing is returned, objParentDrive holds the last
        /// drive examined, or a blank record for an empty or null list, and the result is "". A
        /// Size that is not a number throws out of this method.
        /// </summary>
        private static string GetParentDriveName(int parentIndex, ref long tempDriveSize, out FullDriveInfo objParentDrive)
        {
            objParentDrive = new FullDriveInfo();
            if (Initiate.AlHardDrives != null)
                for (int j = 0; j < Initiate.AlHardDrives.Count; j++)
                {
                    objParentDrive = (FullDriveInfo)Initiate.AlHardDrives[j];
                    if (objParentDrive.Index != parentIndex) continue;

                    // Size is parsed before the model check, so each drive with this index updates
                    // tempDriveSize until one with a model returns.
                    tempDriveSize = long.Parse(objParentDrive.Size);
                    if (objParentDrive.Model != null) 
                        return (objParentDrive.Model + "(" + objParentDrive.SerialNumber + ")");
                }
            return "";
        }

        #endregion

        #region SetDrivePartitionType(int driveNumber, int partitionNumber, string fileSystem, ushort Ptype, long startingSector, long sectorInPartition, long bytesPerSector, long parentDriveSize, string volumeLabel)

        /// <summary>
        /// Builds a partition record from raw sector values and appends it to
        /// Initiate.PartitionList without looking for an existing record; FindUnallocatedArea calls
        /// it with partition number 99 to record gaps.
        /// </summary>
        private static void SetDrivePartitionType(int driveNumber, int partitionNumber, string fileSystem,
                                                ushort Ptype, long startingSector, long sectorInPartition,
                                                long bytesPerSector, long parentDriveSize, string volumeLabel)
        {
            PartitionInfo currentpartition = new PartitionInfo();
            long tempDriveSize = 0;
            FullDriveInfo objParentDrive;

            // The parent name comes from the drive list by index, so drives must be loaded before
            // gaps are recorded; an unknown index gives an empty name.
            currentpartition.ParentDriveName = GetParentDriveName(driveNumber, ref tempDriveSize, out objParentDrive);


            currentpartition.BytesPerSector = bytesPerSector;
            currentpartition.FileSystem = fileSystem;
            // Partition number 99 marks a gap named "Unallocated" with file system "[None]"; any
            // other number is named from the volume label and the trimmed file system, such as
            // "DATA NTFS".
            if (partitionNumber != 99)
            {
                currentpartition.CureentPartitionName = volumeLabel + " " + fileSystem.Trim();
            }
            else
            {
                currentpartition.CureentPartitionName = "Unallocated";
                currentpartition.FileSystem = "[None]";
            }
            currentpartition.StartSector = startingSector;
            // The stored sector count is one less than the count passed in, and TotalByte follows
            // that reduced count at 512 bytes per sector: 20000 sectors are stored as 19999
            // sectors and 10239488 bytes.
            currentpartition.SectorInPartition = sectorInPartition - 1;
            // Type takes the first byte BitConverter gives for Ptype, which on a little-endian
            // machine is the low byte, so 99 is stored as 99.
            currentpartition.Type = BitConverter.GetBytes(Ptype)[0];
            currentpartition.ParentDrive = driveNumber;
            currentpartition.PartitionNumber = partitionNumber;
            currentpartition.TotalByte = (sectorInPartition - 1) * 512;
            // After the size text is set, the record is added only when parentDriveSize is at
            // least the stored sector count and the start sector is below parentDriveSize;
            // FindUnallocatedArea passes the drive's sector count times 512 as parentDriveSize.
            currentpartition.PartitionSize = Initiate.SetSizeOfPartation(currentpartition.SectorInPartition * 512);

            //Above this function is not applied for extended partition
            if (parentDriveSize >= currentpartition.SectorInPartition
                && (currentpartition.StartSector < parentDriveSize))
                    Initiate.PartitionList.Add(currentpartition);
        }

        #endregion

        #region GetFileSystemType(string fileSystem)

        /// <summary>
        /// Maps a file-system name to the partition-type byte stored in MBRValue.Ptype; names
        /// compare exactly and case-sensitively, so "ntfs" or "NTFS " fall to the default.
        /// </summary>
        private static byte GetFileSystemType(string fileSystem)
        {
            switch (fileSystem)
            {
                case "FAT12":
                    return (byte)PartitionType.DOS2FAT;
                case "Xenix":
                    return 0x02;
                case "Xenix:usr":
                    return 0x03;
                case "FAT16":
                    return (byte)PartitionType.DOS3FAT;
                case "DOS-Ext.":
                    return (byte)PartitionType.Extended;
                case "NTFS":
                    return (byte)PartitionType.NTFS;
                case "FAT32":
                    return (byte)PartitionType.DOS32;
                case "VFAT EXT":
                    return (byte)PartitionType.DOSX13X;
                case "HPFS":
                    return 0x17;
                case "Old LINUX":
                    return 0x81;
                case "Linux Swap":
                    return 0x82;
                case "Linux Native":
                    return 0x83;
                case "Linux Ext.":
                    return 0x85;
                default:
                    // Default for every name not listed above, including an empty string.
                    return 0x21;
            }
        }

        #endregion

        #region CheckDriveType(string strFileSystem)

        /// <summary>
        /// Maps the four names it knows to the value stored in PartitionInfo.Type; FAT16 and FAT32
        /// use different enum members here than in GetFileSystemType.
        /// </summary>
        private static byte CheckDriveType(string strFileSystem)
        {

            if (strFileSystem == "FAT12")
                return (byte)PartitionType.DOS2FAT;
            if (strFileSystem == "FAT16")
                return (byte)PartitionType.DOSX13;
            if (strFileSystem == "FAT32")
                return (byte)PartitionType.DOS32x;


            if (strFileSystem == "NTFS")
                return (byte)PartitionType.NTFS;
            // Every other name, including null and an empty string, gives 255.
            return 255;
        }

        #endregion

        #region SetDrivePartitionTypeExtracted

        //adds a partition that is not yet in the partition list, computing its MBR values
        private static void SetDrivePartitionTypeExtracted(int driveNumber, int partitionNumber, string fileSystemType,
            ulong startingSector, ulong sectorInPartitoin, ulong bytesPerSector, ref PartitionInfo drive)
        {
            // Fills start, drive and name fields and derives the CHS start and end from the parent
            // drive's geometry; TracksPerCylinder and SectorsPerTrack must be numeric, otherwise
            // long.Parse throws and the partition is not added.
            long tempDriveSize = 0;
            FullDriveInfo objParentDrive;
            drive.BytesPerSector = (long)bytesPerSector;
            drive.StartSector = (long)startingSector;
            drive.ParentDrive = driveNumber;

            // objParentDrive supplies the geometry below; if no drive has this index, it is the
            // last drive examined and that geometry is used.
            drive.ParentDriveName = GetParentDriveName(driveNumber, ref tempDriveSize, out objParentDrive);

            drive.PartitionNumber = partitionNumber;
            // Type comes from CheckDriveType while Ptype below comes from GetFileSystemType, both
            // from the same name.
            drive.Type = CheckDriveType(fileSystemType);
            drive.MBRValue.BootInditcator = 0;
            // CHS start from the LBA start sector: cylinder is LBA / (heads x sectors per track),
            // head is the remainder / sectors per track, sector is the remainder mod sectors per
            // track + 1. With 255 heads, 63 sectors and a start of 2048 this gives cylinder 0,
            // remainder 2048, head 32, sector 33. The byte casts keep only the low eight bits.
            drive.MBRValue.Cylinder = (byte)((long)startingSector / (long.Parse(objParentDrive.TracksPerCylinder) * long.Parse(objParentDrive.SectorsPerTrack)));
            long k = ((long)startingSector % (long.Parse(objParentDrive.TracksPerCylinder) * long.Parse(objParentDrive.SectorsPerTrack)));
            drive.MBRValue.Head = (byte)((k) / (long.Parse(objParentDrive.SectorsPerTrack)));
            drive.MBRValue.Sector = (byte)((k) % long.Parse(objParentDrive.SectorsPerTrack) + 1);
            // The end position uses the same formulas on start plus length: start 2048 and length
            // 204800 give LBA 206848, which is cylinder 12, remainder 14068, head 223, sector 20.
            drive.MBRValue.LastCylinder = (byte)((long)(startingSector + sectorInPartitoin) /
                                    (long.Parse(objParentDrive.TracksPerCylinder) * long.Parse(objParentDrive.SectorsPerTrack)));
            k = ((long)(startingSector + sectorInPartitoin) % (long.Parse(objParentDrive.TracksPerCylinder) * long.Parse(objParentDrive.SectorsPerTrack)));
            drive.MBRValue.LastHead = (byte)((k) / (long.Parse(objParentDrive.SectorsPerTrack)));
            drive.MBRValue.LastSector = (byte)((k) % long.Parse(objParentDrive.SectorsPerTrack) + 1);
            // RelativeSector keeps the low 32 bits of the start sector, and SectorCount is the
            // length passed in plus one.
            drive.MBRValue.RelativeSector = (uint)startingSector;
            drive.MBRValue.SectorCount = (uint)sectorInPartitoin + 1;

            // The record is appended, so this method must only run when no existing record
            // matched.
            drive.MBRValue.Ptype = GetFileSystemType(fileSystemType);
            Initiate.PartitionList.Add(drive);
        }




        #endregion

        #region SetDrivePartitionType(..,DriveInfo parentDriveInfo)

        /// <summary>
        /// Merges one WMI logical-disk-to-partition link into the partition list: the record with
        /// this start sector on this drive is updated in place, or a new one is built and appended.
        /// Sizes come from DriveInfo when the volume is readable, otherwise from sector counts at
        /// 512 bytes each.
        /// </summary>
        private static void SetDrivePartitionType(int driveNumber, int partitionNumber, string driveName, string fileSystemType,
            ulong startingSector, ulong sectorInPartitoin, ulong bytesPerSector, DriveInfo parentDriveInfo)
        {
            bool isFound = false;
            int index = 0;
            string tempfileSystemTpe = "";
            // isFound starts false because this overload of GetCurrentPartition does not reset it;
            // on a miss, drive is a blank record and index stays 0.
            PartitionInfo drive = GetCurrentPartition(startingSector, ref index, ref isFound, driveNumber);


            // A file system already stored on the existing record is kept; otherwise the
            // partition's sectors are probed through a SectorReader opened on "PhysicalDrive" plus
            // the drive number.
            if (!string.IsNullOrEmpty(drive.FileSystem))
                tempfileSystemTpe = drive.FileSystem;
            else
            {
                SectorReader sr = new SectorReader("PhysicalDrive" + driveNumber);

                // Start and length are cast to 32 bits for the probe. tempfileSystemTpe is "" and
                // not null here, so the probe runs and leaves a bracketed name such as "[NTFS]" or
                // "[Unknown]".
                GetFileSystemValue(sr, ref tempfileSystemTpe, (uint)startingSector, (uint)sectorInPartitoin);

                // The probe result is also stored as the record's file system, so a later call for
                // the same partition reuses it instead of probing again.
                if (!string.IsNullOrEmpty(tempfileSystemTpe))
                    drive.FileSystem = tempfileSystemTpe;
                else if (fileSystemType != null)
                    tempfileSystemTpe = fileSystemType == "" ? "[Unknown]" : "[" + fileSystemType + "]";
            }


            // The display name joins the drive letter and file system with two spaces, such as "C:
            // [NTFS]"; a null drive name keeps the existing name.
            if (driveName != null)
                drive.CureentPartitionName = driveName + "  " + tempfileSystemTpe;

            // DriveInfo size reads throw when the volume is not ready or not accessible; the
            // handler below then falls back to sector counts.
            try
            {

                drive.VolumeLabel = parentDriveInfo.VolumeLabel;

                // Used bytes are the total size minus total free space; the size text is then
                // recomputed from the sector count, replacing the DriveInfo-based text set just
                // before.
                drive.UsedByte = (parentDriveInfo.TotalSize - parentDriveInfo.TotalFreeSpace);
                drive.PartitionSize = Initiate.SetSizeOfPartation(parentDriveInfo.TotalSize);
                drive.TotalByte = (long)parentDriveInfo.TotalSize;
                drive.FreeByte = (long)parentDriveInfo.TotalFreeSpace;
                drive.SectorInPartition = (long)sectorInPartitoin;
                drive.PartitionSize = Initiate.SetSizeOfPartation(((double)sectorInPartitoin) * 512);


            }
            catch
            {
                drive.VolumeLabel = "";
                drive.UsedByte = 0;
                // A new record, with zero sectors, takes the length passed in; an existing record
                // keeps its own sector count and has its byte size rebuilt from it. Free bytes
                // become 0 in both cases.
                if (drive.SectorInPartition == 0)
                {
                    drive.PartitionSize = Initiate.SetSizeOfPartation(sectorInPartitoin * 512);
                    drive.TotalByte = (long)sectorInPartitoin * 512;
                    drive.FreeByte = 0;
                    drive.SectorInPartition = (long)sectorInPartitoin;
                    drive.PartitionSize = Initiate.SetSizeOfPartation(((double)sectorInPartitoin) * 512);
                }
                else
                {
                    drive.PartitionSize = Initiate.SetSizeOfPartation(drive.SectorInPartition * 512);
                    drive.TotalByte = drive.SectorInPartition * 512;
                    drive.FreeByte = 0;
                    drive.PartitionSize = Initiate.SetSizeOfPartation(((double)drive.SectorInPartition) * 512);
                }


            }

            // New partitions get CHS values and type bytes and are appended; an existing one is
            // replaced at the same index so its position in the list is kept.
            if (isFound == false)
            {

                // This can throw on a drive without numeric geometry, and the handler in
                // GetPartitionList then drops the partition.
                SetDrivePartitionTypeExtracted(driveNumber, partitionNumber, fileSystemType, startingSector, sectorInPartitoin, bytesPerSector, ref drive);
            }
            else
            {
                Initiate.PartitionList.RemoveAt(index);
                Initiate.PartitionList.Insert(index, drive);
            }



        }

        #endregion

        #region GetHexStringBytes(string hex)
        /// <summary>
        /// Covert String to Byte
        /// </summary>
        /// <param name="hex"></param>
        /// <returns></returns>
        private static byte[] GetHexStringBytes(string hex)
        {
            // Turns a hex string into bytes, two digits per byte: spaces are removed and an odd
            // length gets a leading '0', so "1A2" becomes 0x01 and 0xA2. A non-hex character or a
            // null input returns an empty array instead of throwing.
            try
            {
                if (hex.Contains(string.Empty))
                {
                    hex = hex.Replace(" ", string.Empty);
                }
                if (hex.Length % 2 == 1)
                {
                    hex = '0' + hex;
                }
                int n = hex.Length / 2;
                byte[] bytes = new byte[n];
                for (int i = 0; i < n; ++i)
                {
                    // Convert.ToByte with base 16 accepts upper- and lowercase digits.
                    bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
                }

                return bytes;
            }
            catch
            {
                // An empty result makes the serial decoding in GetDrivesUsingWindowsService fall
                // back to the raw SerialNumber text.
                return new byte[0];
            }
        }

        #endregion

        #region GetDriveType(string InterfaceType)

        /// <summary>
        /// Gets the type of the drive.
        /// </summary>
        /// <param name="InterfaceType">Type of the interface.</param>
        /// <returns></returns>
        public static DevicesType GetDriveType(string InterfaceType)
        {
            // Recognises a floppy by exact text, so these strings must stay identical, spacing
            // included, to the InterfaceType texts GetPartitionList assigns from the WMI media
            // type. Any other value, including the hard-disk and removable-media texts, gives
            // DevicesType.None.
            if (InterfaceType == "5 1/4-Inch Floppy Disk - 1.2 MB - 512" ||
                     InterfaceType == "3 1/2-Inch Floppy Disk - 1.44 MB -512" ||
                    InterfaceType == "3 1/2-Inch Floppy Disk - 2.88 MB - 512" ||
                    InterfaceType == "3 1/2-Inch Floppy Disk - 20.8 MB - 512" ||
                    InterfaceType == "3 1/2-Inch Floppy Disk - 720 KB - 512" ||
                    InterfaceType == "5 1/4-Inch Floppy Disk - 360 KB - 512" ||
                    InterfaceType == "5 1/4-Inch Floppy Disk - 320 KB - 512" ||
                    InterfaceType == "5 1/4-Inch Floppy Disk - 320 KB - 1024" ||
                    InterfaceType == "5 1/4-Inch Floppy Disk - 180 KB - 512" ||
                    InterfaceType == "5 1/4-Inch Floppy Disk - 160 KB - 512" ||
                    InterfaceType == "3 1/2-Inch Floppy Disk - 120 MB - 512" ||
                    InterfaceType == "3 1/2-Inch Floppy Disk - 640 KB - 512" ||
                    InterfaceType == "5 1/4-Inch Floppy Disk - 640 KB - 512" ||
                    InterfaceType == "5 1/4-Inch Floppy Disk - 720 KB - 512" ||
                    InterfaceType == "3 1/2-Inch Floppy Disk - 1.2 MB - 512" ||
                    InterfaceType == "3 1/2-Inch Floppy Disk - 1.23 MB - 1024" ||
                    InterfaceType == "5 1/4-Inch Floppy Disk - 1.23 MB - 1024" ||
                    InterfaceType == "3 1/2-Inch Floppy Disk - 128 MB - 512" ||
                    InterfaceType == "3 1/2-Inch Floppy Disk - 230 MB - 512" ||
                    InterfaceType == "8-Inch Floppy Disk - 256 KB - 128")
                return DevicesType.FloppyDrive;
            return DevicesType.None;
        }

        #endregion

        #region GetFloppyIndex()

        /// <summary>
        /// Gets the floppy index.
        /// </summary>
        /// <returns></returns>
        private int GetFloppyIndex()
        {
            // Picks an Index for a new floppy record, starting from the current drive count and
            // stepping up each time a drive already has the candidate value. It is a single pass
            // in list order: with indexes 2 then 3 in a two-drive list the result is 4, with 3
            // then 2 it is 3.
            int Index = Initiate.AlHardDrives.Count;
            for (int i = 0; i < Initiate.AlHardDrives.Count; i++)
            {
                if (((FullDriveInfo)Initiate.AlHardDrives[i]).Index == Index)
                    Index++;
            }

            return Index;
        }

        #endregion


        #region GetPartitionList()

        /// <summary>
        /// Gets the partition list. first call Dll GetPartitions to get partion information
        /// for all except unallocated space.
        /// Them call window managment service to find logical drives with management object 
        /// searcher class.
        /// for particular drive, find all details with existing drive lefters.
        /// </summary>
        public void GetPartitionList()
        {
            // GetPartitions supplies the starting partition list; if its constructor throws, the
            // shared list keeps what it held, which after a load is the emptied list.
            GetPartitions objGetPartitions;
            try
            {
                objGetPartitions = new GetPartitions();
                // Replaces the shared list with the one GetPartitions built; every later step adds
                // to or edits this list.
                Initiate.PartitionList = objGetPartitions.plist;

            }
            catch
            {
            }
            string antecedent, driveName;
            ManagementObjectSearcher seacher, seacherLogicalDrive;

            try
            {
                //logical drive seacher, remains same for all drives.
                try
                {
                    // Links each logical disk to its partition; built here and enumerated after
                    // the floppy pass. A failure leaves it null and skips that pass.
                    seacher = new ManagementObjectSearcher("SELECT * FROM Win32_LogicalDiskToPartition");
                }
                catch { seacher = null; }
                try
                {
                    // Removable logical disks, WMI DriveType 2, whose MediaType is not 11; only
                    // those named A: or B: are turned into floppy records.
                    seacherLogicalDrive = new ManagementObjectSearcher("SELECT * FROM Win32_LogicalDisk " +
                                                       "WHERE DriveType = 2 AND (MediaType != 11)");

                    foreach (ManagementObject mo in seacherLogicalDrive.Get())
                    {
                        try
                        {

                            if (mo["Name"].ToString() == "A:" || mo["Name"].ToString() == "B:")
                            {



                                PartitionInfo partionInfo = new PartitionInfo();
                                FullDriveInfo objFullDrive = new FullDriveInfo();

                                // DriveInfo decides readiness, so a floppy drive without media is
                                // skipped before any sector is read.
                                DriveInfo driveInfo = new DriveInfo(mo["Name"].ToString());
                                if (!driveInfo.IsReady)
                                    continue;
                                // The floppy is read through its drive letter as a floppy device
                                // rather than as a numbered physical drive.
                                SectorReader objSectorReader = new SectorReader
                                        (mo["Name"].ToString(), DevicesType.FloppyDrive);

                                // Geometry comes from the sector reader for the drive letter; the
                                // CHS values below divide by it, so an empty or zero geometry
                                // makes this floppy's block throw and be skipped.
                                SectorReader.GetDriveInfo(mo["Name"].ToString(), ref objFullDrive);
                                objFullDrive.InterfaceType = mo["DriveType"].ToString();
                                // The WMI MediaType code is turned into descriptive text stored as
                                // InterfaceType; GetDriveType later matches these texts to choose
                                // the floppy icon. Codes outside 0 to 22 keep the DriveType number
                                // as text.
                                switch ((uint)mo["MediaType"])
                                {
                                    case 0:
                                        objFullDrive.InterfaceType = " Unknown Format ";
                                        break;

                                    case 1:
                                        objFullDrive.InterfaceType = "5 1/4-Inch Floppy Disk - 1.2 MB - 512";
                                        break;

                                    case 2:
                                        objFullDrive.InterfaceType = "3 1/2-Inch Floppy Disk - 1.44 MB -512";
                                        break;

                                    case 3:
                                        objFullDrive.InterfaceType = "3 1/2-Inch Floppy Disk - 2.88 MB - 512";
                                        break;

                                    case 4:
                                        objFullDrive.InterfaceType = "3 1/2-Inch Floppy Disk - 20.8 MB - 512";
                                        break;

                                    case 5:
                                        objFullDrive.InterfaceType = "3 1/2-Inch Floppy Disk - 720 KB - 512";
                                        break;

                                    case 6:
                                        objFullDrive.InterfaceType = "5 1/4-Inch Floppy Disk - 360 KB - 512";
                                        break;

                                    case 7:
                                        objFullDrive.InterfaceType = "5 1/4-Inch Floppy Disk - 320 KB - 512";
                                        break;

                                    case 8:
                                        objFullDrive.InterfaceType = "5 1/4-Inch Floppy Disk - 320 KB - 1024";
                                        break;

                                    case 9:
                                        objFullDrive.InterfaceType = "5 1/4-Inch Floppy Disk - 180 KB - 512";
                                        break;

                                    case 10:
                                        objFullDrive.InterfaceType = "5 1/4-Inch Floppy Disk - 160 KB - 512";
                                        break;

                                    case 11:
                                        objFullDrive.InterfaceType = "Removable media other than floppy ";
                                        break;
                                        //drive is fixed hard disk
                                    case 12:
                                        objFullDrive.InterfaceType = "Fixed hard disk media ";
                                        break;

                                    case 13:
                                        objFullDrive.InterfaceType = "3 1/2-Inch Floppy Disk - 120 MB - 512";
                                        break;

                                    case 14:
                                        objFullDrive.InterfaceType = "3 1/2-Inch Floppy Disk - 640 KB - 512";
                                        break;

                                    case 15:
                                        objFullDrive.InterfaceType = "5 1/4-Inch Floppy Disk - 640 KB - 512";
                                        break;

                                    case 16:
                                        objFullDrive.InterfaceType = "5 1/4-Inch Floppy Disk - 720 KB - 512";
                                        break;

                                    case 17:
                                        objFullDrive.InterfaceType = "3 1/2-Inch Floppy Disk - 1.2 MB - 512";
                                        break;

                                    case 18:
                                        objFullDrive.InterfaceType = "3 1/2-Inch Floppy Disk - 1.23 MB - 1024";
                                        break;

                                    case 19:
                                        objFullDrive.InterfaceType = "5 1/4-Inch Floppy Disk - 1.23 MB - 1024";
                                        break;

                                    case 20:
                                        objFullDrive.InterfaceType = "3 1/2-Inch Floppy Disk - 128 MB - 512";
                                        break;

                                    case 21:
                                        objFullDrive.InterfaceType = "3 1/2-Inch Floppy Disk - 230 MB - 512";
                                        break;

                                    case 22:
                                        objFullDrive.InterfaceType = "8-Inch Floppy Disk - 256 KB - 128";
                                        break;

                                    default:

                                        break;

                                }

                                // Every floppy record reports "Removable Disk", not the
                                // "RemovableMedia" value that the camcorder check in
                                // AddDriveInformationInTreeView compares against.
                                objFullDrive.MediaType = "Removable Disk";

                                objFullDrive.Model = mo["Description"].ToString();
                                // The floppy gets its Index from GetFloppyIndex, computed after
                                // the physical drives were added; it also becomes the ParentDrive
                                // of the floppy's partition.
                                objFullDrive.Index = GetFloppyIndex();

                                // The partition and drive records are passed by ref to the FAT
                                // reader; the lines below read FileSystem, BytesPerSector and
                                // SectorInPartition from partionInfo after it returns.
                                FileSystem.FAT objFAT = new FileSystem.FAT(objSectorReader, 1, 0, ref partionInfo, 2867, ref objFullDrive);
                                partionInfo.ParentDrive = objFullDrive.Index;
                                // The name takes the form "A: [" plus the file system plus "]";
                                // the parent name uses the same "Model(Serial)" form as
                                // GetParentDriveName.
                                partionInfo.CureentPartitionName = mo["Name"] + " [" + partionInfo.FileSystem + "]";
                                partionInfo.ParentDriveName = objFullDrive.Model + "(" + objFullDrive.SerialNumber + ")";
                                partionInfo.FreeByte = driveInfo.TotalFreeSpace;
                                partionInfo.PartitionSize = driveInfo.TotalSize.ToString();
                                partionInfo.TotalByte = driveInfo.TotalSize;
                                partionInfo.UsedByte = driveInfo.TotalSize - driveInfo.AvailableFreeSpace;
                                // Sector count is total bytes over the partition's bytes per
                                // sector, for example 1457664 / 512 = 2847; a BytesPerSector of 0
                                // throws and skips the floppy.
                                objFullDrive.TotalNumberOfSector = driveInfo.TotalSize / partionInfo.BytesPerSector;
                                objFullDrive.Size = driveInfo.TotalSize.ToString();

                                partionInfo.MBRValue.BootInditcator = 0;
                                // CHS start is fixed at LBA 0, giving cylinder 0, head 0 and
                                // sector 1; the end uses SectorInPartition with the same formulas
                                // as SetDrivePartitionTypeExtracted.
                                partionInfo.MBRValue.Cylinder = (byte)(0 / (long.Parse(objFullDrive.TracksPerCylinder) * long.Parse(objFullDrive.SectorsPerTrack)));
                                long k = (0 % (long.Parse(objFullDrive.TracksPerCylinder) * long.Parse(objFullDrive.SectorsPerTrack)));
                                partionInfo.MBRValue.Head = (byte)((k) / (long.Parse(objFullDrive.SectorsPerTrack)));
                                partionInfo.MBRValue.Sector = (byte)((k) % long.Parse(objFullDrive.SectorsPerTrack) + 1);
                                partionInfo.MBRValue.LastCylinder = (byte)(partionInfo.SectorInPartition /
                                                        (long.Parse(objFullDrive.TracksPerCylinder) * long.Parse(objFullDrive.SectorsPerTrack)));
                                k = (partionInfo.SectorInPartition %
                                    (long.Parse(objFullDrive.TracksPerCylinder) * long.Parse(objFullDrive.SectorsPerTrack)));
                                partionInfo.MBRValue.LastHead = (byte)((k) / (long.Parse(objFullDrive.SectorsPerTrack)));
                                partionInfo.MBRValue.LastSector = (byte)((k) % long.Parse(objFullDrive.SectorsPerTrack) + 1);
                                // RelativeSector is 0 and SectorCount is SectorInPartition plus
                                // one, the same plus-one convention used for hard-disk partitions.
                                partionInfo.MBRValue.RelativeSector = 0;
                                partionInfo.MBRValue.SectorCount = (uint)partionInfo.SectorInPartition + 1;


                                // Ptype is the FAT12 value here, whatever file system the reader
                                // reported.
                                partionInfo.MBRValue.Ptype = GetFileSystemType("FAT12");
                                // Drive and partition are added together, so the unallocated pass
                                // below also covers the floppy, using its TotalNumberOfSector.
                                Initiate.AlHardDrives.Add(objFullDrive);
                                Initiate.PartitionList.Add(partionInfo);
                            }
                        }
                        catch
                        {

                        }
                    }
                }
                catch
                {
                    seacherLogicalDrive = null;
                }
                // Second pass: each link from a logical disk to a partition updates or adds that
                // partition with its drive letter, file system and sizes.
                if (seacher != null)
                {
                    foreach (ManagementObject objManagnementObject in seacher.Get())
                    {
                        try
                        {


                            // Antecedent ends with a partition id such as Disk #0, Partition #1
                            // followed by a closing quote. The last 22 characters without that
                            // quote are split on the comma into "Disk #0" and " Partition #1", and
                            // the last character of each gives the disk and partition numbers, so
                            // the fixed window expects single-digit numbers.
                            antecedent = objManagnementObject["Antecedent"].ToString();

                            string[] diskAndPartition =
                                antecedent.Substring(antecedent.Length - 22, antecedent.Substring(antecedent.Length - 22).Length - 1).Split(
                                    new[] { ',' });
                            driveName = objManagnementObject["Dependent"].ToString();

                            // Dependent ends with a drive letter id such as C: followed by a
                            // quote; the last three characters without the quote give "C:".
                            driveName = driveName.Substring(driveName.Length - 3, driveName.Substring(driveName.Length - 3).Length - 1);


                            // Its properties are read inside handlers because they throw for
                            // volumes that are not ready.
                            DriveInfo objDriveInfo = new DriveInfo(driveName);



                            string tempFileSystemType;
                            try
                            {
                                // An unreadable format is passed on as "", and it still decides
                                // the type bytes when a new record is built.
                                tempFileSystemType = objDriveInfo.DriveFormat;
                            }
                            catch
                            {
                                tempFileSystemType = "";
                            }
                            // Addresses are in bytes and are divided by 512 to get sectors, and
                            // the length is the difference of the two sector numbers:
                            // StartingAddress 1048576 and EndingAddress 105906175 give start 2048
                            // and length 204799.
                            SetDrivePartitionType(
                                int.Parse(diskAndPartition[0].Substring(diskAndPartition[0].Length - 1)),
                                int.Parse(diskAndPartition[1].Substring(diskAndPartition[1].Length - 1)), driveName, tempFileSystemType,
                                ulong.Parse(
                                    objManagnementObject["StartingAddress"].ToString()) / 512,
                                (ulong.Parse(objManagnementObject["EndingAddress"].ToString()) / 512 -
                                 ulong.Parse(objManagnementObject["StartingAddress"].ToString()) / 512), 512, objDriveInfo);

                        }
                        catch
                        {
                        }
                    }
                }

            }
            catch
            {
                // A failure outside the per-item handlers ends the method here, skipping the
                // unallocated pass and the final sort.
                return;
            }
            try
            {
                // Gaps are computed for every drive now in the list, floppies included, once all
                // real partitions are known.
                for (int i = 0; i < Initiate.AlHardDrives.Count; i++)
                {
                    try
                    {
                        FullDriveInfo objFullDriveInfo = (FullDriveInfo)Initiate.AlHardDrives[i];
                        // The drive's sector count is TotalNumberOfSector when that is set,
                        // otherwise Size in bytes divided by 512; a drive with neither usable
                        // throws and is skipped.
                        if (objFullDriveInfo.TotalNumberOfSector != 0)
                            FindUnallocatedArea(objFullDriveInfo.Index, objFullDriveInfo.TotalNumberOfSector);
                        else
                            FindUnallocatedArea(objFullDriveInfo.Index, long.Parse(objFullDriveInfo.Size) / 512);
                    }
                    catch
                    {

                    }
                }
            }
            catch
            {
                return;
            }

            // The whole list is sorted with Initiate.SortPartitionInfo, so the records appended
            // last are reordered together with the rest.
            Initiate.PartitionList.Sort(new Initiate.SortPartitionInfo());
        }
        #endregion


        #region FindUnallocatedArea

        /// <summary>
        /// finds the Unallocated area.
        /// we have all allocated area in hard drive parition. whill just sort the all drive, than finding difference
        /// between last endpoint and start point of partition, we will get unallocated area.
        /// Unallocated area is greater or equal to 16mb then allow partition.else not.
        /// </summary>
        /// <param name="driveNumber">The drive number.</param>
        /// <param name="totalNumberOfSector">The total number of sector.</param>
        public void FindUnallocatedArea(int driveNumber, long totalNumberOfSector)
        {
          
             // Works on this drive's partitions sorted by Initiate.SortPartitionInfo; the gap loop
             // needs that order to follow start sectors.
             ArrayList tmpPartionList = GetFullPartitionInfoOfDrive(driveNumber);
             tmpPartionList.Sort(new Initiate.SortPartitionInfo());


             // The margin depends on the product name read at load: a name containing VISTA or
             // 2008, in any case, gives 2048, any other gives 63.
             _ReduceVal = ((_osName.ToUpper().IndexOf("Vista".ToUpper()) != -1 || _osName.ToUpper().IndexOf("2008".ToUpper()) != -1) ? 2048 : 63);
             // Checks the space between each partition and the next: the distance from the end of
             // one to the start of the next, minus two margins and one sector, must exceed 16384
             // sectors.
             for (int i = 0; i < tmpPartionList.Count - 1; i++)
             {

                 PartitionInfo pinfo = (PartitionInfo)tmpPartionList[i];
                 PartitionInfo pinfo1 = (PartitionInfo)tmpPartionList[i + 1];
                 if (pinfo1.StartSector - (pinfo.StartSector + pinfo.SectorInPartition) - (2 * _ReduceVal + 1) > 16384)
                 {
                     // Worked case with a margin of 63: a partition at 63 with 1000000 sectors
                     // followed by one at 2000000 leaves 2000000 - 1000063 - 127 = 999810 sectors,
                     // recorded as a gap starting at 1000127; SetDrivePartitionType then stores
                     // 999809 sectors.
                     SetDrivePartitionType(driveNumber, 99, "", 99,
                                            pinfo.StartSector + pinfo.SectorInPartition + _ReduceVal + 1,
                                            pinfo1.StartSector - (pinfo.StartSector + pinfo.SectorInPartition) - (2 * _ReduceVal + 1),
                                            512,
                                            totalNumberOfSector * 512, "");
                 }
             }

             // After the last partition, space up to the drive's sector count is recorded when it
             // is at least 16384 sectors after the same margins; this test uses >= while the one
             // between partitions uses >.
             if (tmpPartionList.Count > 0)
             {
                 PartitionInfo pinfo = (PartitionInfo)tmpPartionList[tmpPartionList.Count - 1];
                 if (pinfo.StartSector + pinfo.SectorInPartition < totalNumberOfSector)
                 {
                     if (totalNumberOfSector - (pinfo.StartSector + pinfo.SectorInPartition) - (2 * _ReduceVal + 1) >= 16384)
                     {
                         SetDrivePartitionType(driveNumber, 99, "", 99,
                                               pinfo.StartSector + pinfo.SectorInPartition + _ReduceVal + 1,
                                               totalNumberOfSector - (pinfo.StartSector + pinfo.SectorInPartition) - (2 * _ReduceVal + 1),
                                               512,
                                               totalNumberOfSector * 512, "");
                     }
                 }
             }
             else
             {
                 // A drive with no partitions is recorded as one gap from sector 0 covering the
                 // whole sector count, without margins.
                 SetDrivePartitionType(driveNumber, 99, "", 99,
                                       0,
                                       totalNumberOfSector,
                                       512,
                                       totalNumberOfSector * 512,
                                       "");
             }

        }

        #region GetFullPartitionInfoOfDrive

        /// <summary>
        /// Gets the full partition info of drive.
        /// </summary>
        /// <param name="dirveNumber">The drive number.</param>
        /// <returns></returns>
        private static ArrayList GetFullPartitionInfoOfDrive(int dirveNumber)
        {
            // Collects, in list order, the partitions whose ParentDrive equals the given number;
            // an empty result makes FindUnallocatedArea treat the whole drive as unallocated.
            ArrayList tmpPartionList = new ArrayList();
            for (int j = 0; j < Initiate.PartitionList.Count; j++)
            {
                PartitionInfo pinfo = (PartitionInfo)Initiate.PartitionList[j];
                if (pinfo.ParentDrive == dirveNumber)
                {
                    tmpPartionList.Add(pinfo);
                }
            }
            return tmpPartionList;
        }
        #endregion

        #endregion

      
        #region AddDriveInformationInTreeView()

        /// <summary>
        /// Once file system is created, create tree and traverse the all drives.
        /// to create tree of all drive user can directly used it.
        /// </summary>
        protected void AddDriveInformationInTreeView()
        {
            // Adds one child per drive under the tree's first root node in ascending Index order
            // from 0 to 99; drives with an Index outside that range are left out, and drives
            // sharing an Index are all added. The node key is the Index as text.
            for (int i = 0; i < 100; i++)
            {
                for (int currentAvailableDrive = 0;
                                    currentAvailableDrive < Initiate.AlHardDrives.Count;
                                    currentAvailableDrive++)
                {
                    bool notFound = false;
                    if (((FullDriveInfo)Initiate.AlHardDrives[currentAvailableDrive]).Index != i) continue;
                    // Node text uses the same "Model (Serial)" form that GetDrive compares
                    // against, so changing one format means changing the other.
                    string nodeText = (((FullDriveInfo)Initiate.AlHardDrives[currentAvailableDrive]).Model.TrimStart() + " (" +
                                                    ((FullDriveInfo)Initiate.AlHardDrives[currentAvailableDrive])
                                                        .SerialNumber.TrimStart() + ")");
                    // The name list is split again for each drive, and the lowercase model is
                    // tested for containing each name.
                    string[] camTypes = _camTypes.Split(new[] { ',' });
                    string tempMedia = ((FullDriveInfo)Initiate.AlHardDrives[currentAvailableDrive]).Model.ToLower();
                    for (int j = 0; j < camTypes.Length; j++)
                    {

                        // Only a MediaType of exactly "RemovableMedia" can give the camcorder
                        // icon; the first matching name adds the node and stops the search.
                        if (((FullDriveInfo)Initiate.AlHardDrives[currentAvailableDrive]).MediaType ==
                                    "RemovableMedia" && tempMedia.Contains(camTypes[j]))
                        {
                            _mTree.Nodes[0].Nodes.Add(i.ToString(),
                                                                    nodeText, (int)Icons.Camcorder, (int)Icons.Camcorder);
                            notFound = true;
                            break;
                        }
                    }
                    // The flag is true once a camcorder node was added; otherwise GetDriveType on
                    // InterfaceType chooses between the floppy and hard-drive icons.
                    if (!notFound)
                    {
                        if (GetDriveType(((FullDriveInfo)
                                                  Initiate.AlHardDrives[currentAvailableDrive]).InterfaceType) ==
                                    DevicesType.FloppyDrive)
                            _mTree.Nodes[0].Nodes.Add(i.ToString(), nodeText,
                                                        (int)Icons.FloppyDrive, (int)Icons.FloppyDrive);
                        else
                            _mTree.Nodes[0].Nodes.Add(i.ToString(), nodeText, (int)Icons.HardDrive,
                                                                    (int)Icons.HardDrive);
                    }
                }
            }
        }

        #endregion

        #region GetFileSystemValue(SectorReader objSectorReader, ref string fileSystem, uint RelativeSector, long SectorCount)

        /// <summary>
        /// Identifies a partition's file system by trying readers in a fixed order, FAT, JFS, NTFS,
        /// Ext2, XFS, then ReiserFs, stopping at the first whose FindFileSystem is true. The name
        /// is written back to fileSystem in brackets, such as "[NTFS]".
        /// </summary>
        public static void GetFileSystemValue(SectorReader objSectorReader, ref string fileSystem, uint RelativeSector, long SectorCount)
        {
            // A null fileSystem returns without probing; an empty string still runs the probe.
            if (fileSystem == null) return;
            try
            {
                PartitionInfo partionInfo = new PartitionInfo();
                // The FAT reader is given the sector count, while every later reader gets bytes at
                // 512 per sector, so 204800 sectors are passed as 104857600 bytes.
                FileSystem.FAT objFAT = new FileSystem.FAT(objSectorReader, 1, RelativeSector, ref partionInfo, SectorCount);
                if (objFAT.FindFileSystem == false)
                {
                    FileSystem.JFS objJFS = new FileSystem.JFS(objSectorReader, 1, RelativeSector, ref partionInfo, SectorCount * 512);
                    if (objJFS.FindFileSystem == false)
                    {
                        FileSystem.NTFS objNTFS = new FileSystem.NTFS(objSectorReader, 1, RelativeSector, ref partionInfo, SectorCount * 512);
                        if (objNTFS.FindFileSystem == false)
                        {
                            FileSystem.Ext2 objExt2 = new FileSystem.Ext2(objSectorReader, 1, RelativeSector, ref partionInfo, SectorCount * 512);
                            if (objExt2.FindFileSystem == false)
                            {
                                FileSystem.XFS objXFS = new FileSystem.XFS(objSectorReader, 1, RelativeSector, ref partionInfo, SectorCount * 512);
                                if (objXFS.FindFileSystem == false)
                                {
                                    FileSystem.ReiserFs objReiserFs = new FileSystem.ReiserFs(objSectorReader, 1, RelativeSector, ref partionInfo, SectorCount * 512);
                                    if (objReiserFs.FindFileSystem == false)
                                    {
                                        partionInfo.FileSystem = "Unknown";
                                    }
                                }
                            }
                        }
                    }
                }
                // All readers share the same partionInfo, so the name is whatever the matching
                // reader stored there, or "Unknown" when none matched.
                fileSystem = "[" + partionInfo.FileSystem + "]";
            }
            catch
            {
                // A reader that throws, for example on a read error, ends the probe with
                // "[Unknown]".
                fileSystem = "[Unknown]";
            }
        }

        #endregion
        #endregion


    }
    
  

}
