/*
 * Builds and drives the disk browser UI. Drive and partition records go into the static
 * AlHardDrives and PartitionList lists, and FillTree turns them into a tree of root, disk and
 * partition nodes. When a node is selected, DriveTreeAfterSelect rebuilds the ListView columns and
 * uses the node's path depth to choose a root, disk or partition view. That view fills the list
 * with partition rows grouped by parent disk and fills the detail labels. Partition nodes carry
 * their start sector and parent disk in a tooltip string that SetPartitonInfo parses back, so that
 * format joins the two. GetWindowsDrives ends the process unless a network check and a remote text
 * check both succeed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Net;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Management;

namespace WindowsInitiate
{
    public class Initiate : SystemPartition
    {
        #region Public Variable
        /// <summary>
        /// Static and shared by every instance. It holds FullDriveInfo values that are cast back on
        /// read, and the parameterless and tree constructors replace it with a new list.
        /// </summary>
        public static ArrayList AlHardDrives;
        public static ArrayList PartitionList;
        /// <summary>
        /// The value -1 means no disk detail should be shown; DriveTreeAfterSelect stops early
        /// while it stays -1.
        /// </summary>
        public int _currentIndex = -1;
        public int ParentIndex = 0;
        /// <summary>
        /// These are the Win32 HTCAPTION hit-test and WM_NCLBUTTONDOWN message values, for use with
        /// SendMessage.
        /// </summary>
        public static int HtCaption = 0x2;
        public static int WmNclbuttondown = 0xA1;

        [DllImport("user32.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 SendMessage(IntPtr hWnd, Int32 msg, Int32 wParam, Int32 lParam);

        [DllImport("user32.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern bool ReleaseCapture();

        public Hashtable[] GroupTables;
        #endregion

        #region Private Variable
        private readonly TreeView _mTree;
        private readonly ListView _driveList;
        private readonly Label _tSpdn;
        private readonly Label _tSc;
        private readonly Label _tSh;
        private readonly Label _tSbps;
        private readonly Label _tSspt;
        private readonly Label _tSds;
        private readonly Label _tPdn;
        private readonly Label _tC;
        private readonly Label _tH;
        private readonly Label _tSpt;
        private readonly Label _tBps;
        private readonly Label _tS;
        private readonly Label _tTsc;
        private long _totalSector = 0;


        /// <summary>
        /// Does no drive enumeration. It returns only when the network check succeeds and the
        /// downloaded text is exactly "TRUE"; otherwise it kills the current process. An exception
        /// from DownloadString is not caught here.
        /// </summary>
        public static void GetWindowsDrives()
        {
            if (CheckForInternetConnection())
            {
                var wclient = new WebClient();

                if (wclient.DownloadString("https://files.example/s/CheckingValidity.txt?dl=1") == "TRUE")
                {

                }
                else
                {
                    Process.GetCurrentProcess().Kill();
                }
            }
            else
            {
                Process.GetCurrentProcess().Kill();
            }
        }



        /// <summary>
        /// Opens and at once disposes a stream to a fixed web address. Any exception, including no
        /// network, yields false.
        /// </summary>
        private static bool CheckForInternetConnection()
        {
            try
            {
                using (var client = new System.Net.WebClient())
                using (client.OpenRead("http://www.google.com"))
                    return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion 

        #region Public Method

        /// <summary>
        /// Loads the data, adds drive nodes, then adds partition nodes. Each step has its own
        /// catch, so partition nodes are still tried when adding drives throws. A failed load is
        /// swallowed by the outer catch. Nodes go into _mTree, and objTreeView is used only for
        /// ExpandAll.
        /// </summary>
        public void FillTree(ref TreeView objTreeView)
        {
            try
            {
                LoadDriveAndPartitionInformaiton();
                try
                {
                    AddDriveInformationInTreeView();
                }
                catch (Exception ex)
                {
                    Debug.Write(ex.Message);
                }
                try
                {
                    AddPartitionInDriveTree();
                }
                catch (Exception ex)
                {
                    Debug.Write(ex.Message);
                }
                if (objTreeView != null) objTreeView.ExpandAll();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Each partition goes under the root's child at GetDriveIndex(ParentDrive). A partition
        /// that throws, for example through a bad drive index, is skipped and the loop goes on.
        /// </summary>
        public void AddPartitionInDriveTree()
        {
            for (int i = 0; i < PartitionList.Count; i++)
            {
                try
                {
                    var pinfo = (PartitionInfo)PartitionList[i];
                    // SetPartitonInfo later splits this exact tooltip text by position, so
                    // changing the wording or separators breaks it.
                    TreeNode oNode = new TreeNode(pinfo.CureentPartitionName, 1, 1)
                    {
                        ToolTipText = String.Format("Starting Sector: {0},\r\nParent Drive: {1}", pinfo.StartSector, pinfo.ParentDrive)
                    };
                    _mTree.Nodes[0].Nodes[GetDriveIndex(pinfo.ParentDrive)].Nodes.Add(oNode);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Sets only the list and the drive count. It does not create the static lists or labels,
        /// so methods that use them need another constructor to have run.
        /// </summary>
        public Initiate(ref ListView mList)
        {
            _driveList = mList;
            SectorReader.TotalNumberofDrive();
        }

        /// <summary>
        /// This headless form creates the lists and loads all drive and partition data at once,
        /// without any tree or labels.
        /// </summary>
        public Initiate()
        {
            AlHardDrives = new ArrayList();
            PartitionList = new ArrayList();
            SectorReader.TotalNumberofDrive();
            LoadDriveAndPartitionInformaiton();
        }

        public Initiate(ref TreeView mTree,
                                ref ListView driveList,
                                ref Label tSpdn,
                                    ref Label tSc,
                                    ref Label tSh,
                                    ref Label tSspt,
                                    ref Label tSbps,
                                    ref Label tSds,
                                    ref Label tPdn,
                                    ref Label tC,
                                    ref Label tH,
                                    ref Label tSpt,
                                    ref Label tBps,
                                        Label tS,
                                        Label tTsc
                                )
            : base(ref mTree)
        {
            // Only driveList is checked for null; the label arguments are stored as they are.
            if (driveList == null)
                throw new ArgumentNullException("driveList");
            AlHardDrives = new ArrayList();
            PartitionList = new ArrayList();
            _mTree = mTree;
            _driveList = driveList;
            _tSpdn = tSpdn;
            _tSc = tSc;
            _tSbps = tSbps;
            _tSds = tSds;
            _tBps = tBps;
            _tTsc = tTsc;
            _tSh = tSh;
            _tSspt = tSspt;
            _tPdn = tPdn;
            _tC = tC;
            _tH = tH;
            _tSpt = tSpt;
            _tS = tS;
            _tTsc = tTsc;
            SectorReader.TotalNumberofDrive();
        }

        /// <summary>
        /// Matches the node text "Model (Serial)", with both parts trimmed, against each drive. It
        /// returns that drive's Index, or -1 when none matches.
        /// </summary>
        private static int GetIndex(string nodeText)
        {
            for (int i = 0; i < AlHardDrives.Count; i++)
            {
                FullDriveInfo drive = (FullDriveInfo)AlHardDrives[i];
                if ((drive.Model.Trim() + " (" + drive.SerialNumber.Trim() + ")") == nodeText)
                {
                    return drive.Index;
                }
            }
            return -1;
        }

        /// <summary>
        /// Builds "Model [Serial]" untrimmed for the drive whose Index matches, or "" if none does.
        /// These strings are the group keys used by CreateGroupsTable and SetGroups.
        /// </summary>
        public static string GetParentDriveName(int driveIndex)
        {
            for (int i = 0; i < AlHardDrives.Count; i++)
            {
                var objLocalDrive = (FullDriveInfo)AlHardDrives[i];
                if (driveIndex == objLocalDrive.Index)
                {
                    return objLocalDrive.Model + " [" + objLocalDrive.SerialNumber + "]";
                }
            }
            return "";
        }


        /// <summary>
        /// Rebuilds the six list columns on every selection, then uses path depth to pick the view.
        /// _currentIndex is reset to -1 first, and only the disk view sets it again. So root and
        /// partition selections return before the disk labels are filled, and the partition view
        /// fills its own labels.
        /// </summary>
        public void DriveTreeAfterSelect(TreeViewEventArgs e)
        {
            try
            {
                _driveList.Clear();
                _driveList.Groups.Clear();
                var colPartition = new ColumnHeader();
                var colTotalSize = new ColumnHeader();
                var colParent = new ColumnHeader();
                var colFormat = new ColumnHeader();
                var colStartSector = new ColumnHeader();
                var colSectorCount = new ColumnHeader();
                _driveList.Columns.AddRange(new[] { colPartition, colTotalSize, colParent, colFormat, colStartSector, colSectorCount });
                colPartition.Text = "Partition Name";
                colPartition.Width = 175;
                colTotalSize.Text = "Space ";
                colTotalSize.Width = 85;
                colParent.Text = "Parent Disk";
                colParent.Width = 118;
                colFormat.Text = "Format";
                colFormat.Width = 89;
                colStartSector.Text = "Start Sector";
                colStartSector.Width = 80;
                colSectorCount.Text = "Sector Count";
                colSectorCount.Width = 80;
                FullDriveInfo drive = new FullDriveInfo();
                _currentIndex = -1;
                if (e.Node != null)
                {
                    // Depth is the number of backslash-separated parts of the node path. For
                    // example, "Disks\Disk0\C" has 3 parts.
                    switch (TotalDepth(e.Node.FullPath))
                    {
                        case (int)TotalTreeDepth.Root:
                            SetRootValue();
                            _currentIndex = -1;
                            break;
                        case (int)TotalTreeDepth.DriveDepth:
                            SetDriveValue(e);
                            break;
                        case (int)TotalTreeDepth.Partition:
                            SetPartitionValue(e);
                            break;
                    }
                }
                if (_currentIndex == -1)
                    return;

                // The drive is looked up again by the selected node's text, which must match what
                // GetDrive expects.
                if (e.Node != null) drive = GetDrive(e.Node.Text);
                _tSpdn.Text = "Physical Disk Number";
                _tSc.Text = "Cylinder";
                _tSh.Text = "Head";
                _tSspt.Text = "Sector per track";
                _tSbps.Text = "Byte per sector";
                _tSds.Text = "Disk Size";
                _tPdn.Text = "Disk # " + _currentIndex;
                if (drive.TotalCylinders != null) _tC.Text = drive.TotalCylinders;
                _tH.Text = drive.TracksPerCylinder;
                _tSpt.Text = drive.SectorsPerTrack;
                _tBps.Text = drive.BytesPerSector;
                // Any parse failure here jumps to the empty catch, leaving the labels set so far
                // and the rest unchanged.
                _tS.Text = SetSizeOfPartation(ulong.Parse(drive.Size));
                // Divides by the disk's own BytesPerSector. For example, 1000204886016 bytes of
                // 512-byte sectors gives 1953525168 sectors.
                _totalSector = (long.Parse(drive.Size) / long.Parse(drive.BytesPerSector));
                _tTsc.Text = _totalSector.ToString();
            }
            catch
            {
            }
        }

        /// <summary>
        /// SetPartitonInfo fills the list with every partition on the same disk. ParentIndex is
        /// then recomputed from the parent node's "Model (Serial)" text, and groups are built from
        /// column 2, the "Disk # n" column.
        /// </summary>
        public void SetPartitionValue(TreeViewEventArgs e)
        {
            SetPartitonInfo(e.Node);
            GroupTables = new Hashtable[_driveList.Columns.Count];
            ParentIndex = GetIndex(e.Node.Parent.Text);
            for (int col = 0; col < _driveList.Columns.Count; col++)
            {
                GroupTables[col] = CreateGroupsTable(2);
            }
            SetGroups(2, GetParentDriveName(ParentIndex));
        }

        /// <summary>
        /// Lists only the partitions whose ParentDrive equals this drive's Index, then groups them
        /// by column 2. The 512-byte sector count set here is replaced in DriveTreeAfterSelect by
        /// Size / BytesPerSector.
        /// </summary>
        private void SetDriveValue(TreeViewEventArgs e)
        {
            FullDriveInfo drive = GetDrive(e.Node.Text);
            ParentIndex = drive.Index;
            _currentIndex = drive.Index;
            _driveList.Items.Clear();
            foreach (PartitionInfo partition in PartitionList)
            {
                if (partition.ParentDrive == ParentIndex)
                    AddItemInList(partition);
            }
            GroupTables = new Hashtable[_driveList.Columns.Count];
            for (int col = 0; col < _driveList.Columns.Count; col++)
            {
                GroupTables[col] = CreateGroupsTable(2);
            }
            SetGroups(2, GetParentDriveName(_currentIndex));
            _totalSector = (long.Parse(drive.Size) / 512);
        }

        /// <summary>
        /// Each pass over the drive nodes clears the list and adds every partition again, so the
        /// final list holds each partition once. GetParentDriveName(i) treats the node position i
        /// as a drive Index.
        /// </summary>
        private void SetRootValue()
        {
            for (int i = 0; i < _mTree.Nodes[0].Nodes.Count; i++)
            {
                if (_driveList != null) _driveList.Items.Clear();
                FullDriveInfo value = GetDrive(_mTree.Nodes[0].Nodes[i].Text);
                ParentIndex = value.Index;
                foreach (PartitionInfo partition in PartitionList)
                {
                    AddItemInList(partition);
                }
                if (_driveList != null) GroupTables = new Hashtable[_driveList.Columns.Count];
                if (_driveList != null)
                    for (int col = 0; col < _driveList.Columns.Count; col++)
                    {
                        GroupTables[col] = CreateGroupsTable(2);
                    }
                SetGroups(2, GetParentDriveName(i));
            }
        }

        /// <summary>
        /// text is only checked for null. Items take their group from their own column value, and
        /// an item whose key is not in the table gets a null group.
        /// </summary>
        public void SetGroups(int column, string text)
        {
            if (text == null) throw new ArgumentNullException("text");
            Hashtable groupTable = GroupTables[column];
            ListViewGroup[] groups = new ListViewGroup[groupTable.Count];
            groupTable.Values.CopyTo(groups, 0);
            // Groups are ordered with ListViewGroupSorter according to the list's current Sorting
            // before they are added.
            Array.Sort(groups, new ListViewGroupSorter(_driveList.Sorting));
            _driveList.Groups.AddRange(groups);
            foreach (ListViewItem item in _driveList.Items)
            {
                string key = GetParentDriveName(GetParentDriveNumber((item.SubItems[column]).Text));

                item.Group = (ListViewGroup)(groupTable[key]);
            }
        }

        /// <summary>
        /// Picks the largest binary unit (1024-based) below the value and rounds to 2 places. For
        /// example, 1536 gives "1.5 KB", and 1000204886016 / 1073741824 gives "931.51 GB". A NaN
        /// input matches no branch and returns "".
        /// </summary>
        public static string SetSizeOfPartation(double totalNumberofBytes)
        {
            string sReturnValue = "";
            double value;
            if (totalNumberofBytes < 1024)
            {
                value = totalNumberofBytes;
                return Math.Round(value, 2) + " Bytes";
            }
            if (totalNumberofBytes < (1024 * 1024))
            {
                value = totalNumberofBytes;
                value = (value / 1024);
                return Math.Round(value, 2) + " KB";
            }
            if (totalNumberofBytes < (1024 * 1024 * 1024))
            {
                value = totalNumberofBytes;
                value = (value / (1024 * 1024));
                return Math.Round(value, 2) + " MB";
            }
            if (totalNumberofBytes < ((Int64)1024 * 1024 * 1024 * 1024))
            {
                value = totalNumberofBytes;
                value = (value / (1024 * 1024 * 1024));
                sReturnValue = Math.Round(value, 2) + " GB";
            }
            if (totalNumberofBytes >= ((Int64)1024 * 1024 * 1024 * 1024))
            {
                value = totalNumberofBytes;
                value = (value / ((Int64)1024 * 1024 * 1024 * 1024));
                sReturnValue = Math.Round(value, 2) + " TB";
            }
            return sReturnValue;
        }

        public int TotalDepth(string givePath)
        {
            return givePath.Split('\\').Length;
        }

        /// <summary>
        /// Columns go in the order name, size, "Disk # n", file system, start sector and sector
        /// count. The file system drops its first and last characters, so a 7-character value keeps
        /// characters 1 to 5. A value shorter than 2 throws, and the catch leaves the row partly
        /// filled.
        /// </summary>
        private void AddItemInList(PartitionInfo drive)
        {
            try
            {
                ListViewItem item = _driveList.Items.Add(drive.CureentPartitionName, 1);
                item.SubItems.Add(drive.PartitionSize);
                item.ToolTipText = String.Format("Starting Sector: {0},\r\nParent Drive: {1}", drive.StartSector,
                                                 drive.ParentDrive);
                item.SubItems.Add("Disk # " + drive.ParentDrive);
                item.SubItems.Add(drive.FileSystem.Substring(1, drive.FileSystem.Length - 2));
                item.SubItems.Add(drive.StartSector.ToString());
                item.SubItems.Add(drive.SectorInPartition.ToString());
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reads the number after the last space. For example, "Disk # 3" gives 3, and "Disk # 12"
        /// gives 12. Non-digits give -1.
        /// </summary>
        public int GetParentDriveNumber(string columText)
        {
            if (columText == null) throw new ArgumentNullException("ColumText");
            int returnvalue;
            try
            {
                returnvalue = int.Parse(columText.Substring(columText.LastIndexOf(' ') + 1));
            }
            catch
            {
                returnvalue = -1;
            }
            return returnvalue;
        }

        /// <summary>
        /// Makes one ListViewGroup per distinct key from the given column; duplicate keys reuse the
        /// first group. For column 0 the key is cut to its first character.
        /// </summary>
        public Hashtable CreateGroupsTable(int column)
        {
            Hashtable groupsTable = new Hashtable();
            foreach (ListViewItem item in _driveList.Items)
            {

                string key = GetParentDriveName(GetParentDriveNumber((item.SubItems[column]).Text));
                if (column == 0) { key = key.Substring(0, 1); }
                if (!(groupsTable.Contains(key)))
                    groupsTable.Add(key, new ListViewGroup(key, HorizontalAlignment.Left));
            }
            return groupsTable;
        }

        /// <summary>
        /// Takes the last backslash-separated part of the id and splits it on '&amp;'. For USB it
        /// keeps the longest piece, with the earliest one winning ties; for other types it joins
        /// all pieces. For example, "1234ABCD&amp;0" gives "1234ABCD" for USB and "1234ABCD0"
        /// otherwise. Any exception returns "None".
        /// </summary>
        public static string ParseSerialFromDeviceId(string deviceId, string interfaceType)
        {
            string returnValue = "None";
            try
            {
                string[] splitDeviceId = deviceId.Split('\\');
                int arrayLen = splitDeviceId.Length - 1;

                string[] serialArray = splitDeviceId[arrayLen].Split('&');
                int serialLen = serialArray[0].Length;
                returnValue = serialArray[0];
                for (int i = 1; i < serialArray.Length; i++)
                {
                    if (serialLen < serialArray[i].Length || interfaceType != "USB")
                    {
                        serialLen = serialArray[i].Length;
                        if (interfaceType == "USB")
                            returnValue = serialArray[i];
                        else
                            returnValue += serialArray[i];
                    }
                }
            }
            catch
            {
            }
            return returnValue;
        }

        public void SetPartitonInfo(TreeNode currentNode)
        {
            // The tooltip "Starting Sector: 2048,\r\nParent Drive: 1" splits into "Starting
            // Sector", " 2048", "", "", "Parent Drive", " 1". So index 1 is the start sector and
            // index 5 the parent disk, and the leading spaces are allowed by Parse.
            string[] valueArray = currentNode.ToolTipText.Split(',', ':', '\r', '\n');
            ParentIndex = int.Parse(valueArray[5]);
            _driveList.Items.Clear();
            for (int i = 0; i < PartitionList.Count; i++)
            {
                var partition = (PartitionInfo)PartitionList[i];
                if (partition.ParentDrive == ParentIndex)
                {
                    AddItemInList(partition);
                }
            }
            int partitionNumber = -1;
            bool blnImplicitPartition = false;
            // The partition is found from its start sector and parent disk.
            var objPartitoinInfo = GetCurrentPartition(long.Parse(valueArray[1]), ref partitionNumber, ParentIndex, ref blnImplicitPartition);
            _tSpdn.Text = "Partition Name";
            _tSc.Text = "Parent Disk";
            _tSh.Text = "File System";
            _tSspt.Text = "Start Sector";
            _tSbps.Text = "Byte per sector";
            _tSds.Text = "Partition Size";
            _tPdn.Text = objPartitoinInfo.CureentPartitionName;
            _tC.Text = "Disk # " + objPartitoinInfo.ParentDrive;
            _tH.Text = objPartitoinInfo.FileSystem;
            _tSpt.Text = objPartitoinInfo.StartSector.ToString();
            _tBps.Text = objPartitoinInfo.BytesPerSector.ToString();
            _tTsc.Text = objPartitoinInfo.SectorInPartition.ToString();
            _tS.Text = objPartitoinInfo.PartitionSize;
            _totalSector = objPartitoinInfo.SectorInPartition;
        }
        #endregion Public Method
        #region Sorting Classes
        /// <summary>
        /// Orders PartitionInfo values by StartSector, lowest first; equal start sectors compare as
        /// 0.
        /// </summary>
        public class SortPartitionInfo : IComparer
        {
            int IComparer.Compare(Object x, Object y)
            {
                var pInfo1 = (PartitionInfo)x;
                var pInfo2 = (PartitionInfo)y;
                if (pInfo1.StartSector == pInfo2.StartSector) return 0;
                if (pInfo1.StartSector < pInfo2.StartSector)
                    return -1;
                if (pInfo1.StartSector > pInfo2.StartSector)
                    return 1;
                return 0;
            }
        }
        #endregion Sorting Classes

        /// <summary>
        /// Compares only up to the shorter length, so a prefix counts as equal. For example, "abc"
        /// and "abcd" give true, and an empty string matches anything. A null argument throws.
        /// </summary>
        public static bool CampareString(string str1, string str2)
        {
            if (str1.Length < str2.Length)
            {
                for (int i = 0; i < str1.Length; i++)
                {
                    if (str1[i] != str2[i])
                        return false;
                }
            }
            else if (str2.Length < str1.Length)
            {
                for (int i = 0; i < str2.Length; i++)
                {
                    if (str1[i] != str2[i])
                        return false;
                }
            }
            else
            {
                for (int i = 0; i < str1.Length; i++)
                {
                    if (str1[i] != str2[i])
                        return false;
                }
            }
            return true;
        }

    }
}
