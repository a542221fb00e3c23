/*
 * Exercises the program's start and its main window against the disk images of the shared TwoDisks
 * fixture, whose folder each test instance publishes through the SECURITY_DEVICES environment
 * variable before anything runs. The window tests build a Window, select tree nodes and then read
 * back labels, list rows and group headers. One test launches the built executable as a separate
 * process. Another replaces the static Initiate.AlHardDrives list and calls a non-public method
 * through reflection. The remaining facts call static helpers of Initiate, SystemPartition and
 * ListViewItemComparer directly.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace WindowsInitiate.Tests
{
    /// <summary>
    /// The program's start and its main window, on two disk images made by the real tools.
    /// </summary>
    public class MainFormTests : IClassFixture<TwoDisks>
    {
        /// <summary>
        /// Kept as a field because the Initiate constructor takes its ListView by ref, and a ref
        /// argument must be a variable, not a new expression.
        /// </summary>
        private ListView _list = new ListView();

        public MainFormTests(TwoDisks disks)
        {
            // xUnit creates a new instance of the test class for every fact, so this is set again
            // before each test. The variable is process-wide, so the child process started below
            // sees it too.
            Environment.SetEnvironmentVariable("SECURITY_DEVICES", disks.Folder);
        }

        [Fact]
        public void TheStartEndsByItselfWithoutAConnection()
        {
            // Security.exe is looked up in the same directory as the assembly that holds MainForm.
            string program = Path.Combine(Path.GetDirectoryName(typeof(MainForm).Assembly.Location), "Security.exe");
            // The path is wrapped in quotes so a directory containing spaces stays one argument.
            // With UseShellExecute off, the process starts directly and inherits this process's
            // environment.
            using (Process process = Process.Start(new ProcessStartInfo("mono", "\"" + program + "\"") { UseShellExecute = false }))
            {
                // WaitForExit returns false if the program is still running after 120000 ms, which
                // fails the test instead of letting it hang. A nonzero exit code is then required.
                Assert.True(process.WaitForExit(120000));
                Assert.NotEqual(0, process.ExitCode);
            }
        }

        [Fact]
        public void TheTreeListsEachDiskWithItsPartitionsAndFreeSpace()
        {
            using (var window = new Window())
            {
                // Each disk node shows the drive name followed by its serial in parentheses, in
                // drive-index order.
                Assert.Equal(new[] { "PhysicalDrive0 (12345678)", "PhysicalDrive1 (0BADF00D)" },
                             window.Root.Nodes.Cast<TreeNode>().Select(node => node.Text));
                // The second piece of each tooltip, split on commas and colons, is the area's
                // start sector. On disk 0, partitions and free areas alternate, and each free area
                // starts 41024 sectors after the partition before it: 2048 + 41024 = 43072.
                Assert.Equal(new[]
                {
                    "Partition 1  [FAT16] 2048", "Unallocated 43072", "Partition 2  [EXT2] 81920", "Unallocated 122944",
                    "Partition 3  [EXT2] 165888", "Unallocated 206912", "Partition 4  [FAT16] 247808", "Unallocated 288832"
                }, window.Root.Nodes[0].Nodes.Cast<TreeNode>().Select(node => node.Text + " " + node.ToolTipText.Split(',', ':')[1].Trim()));
                // The second disk holds one partition followed by free space, so it has only two
                // children.
                Assert.Equal(new[] { "Partition 1  [FAT16]", "Unallocated" }, window.Root.Nodes[1].Nodes.Cast<TreeNode>().Select(node => node.Text));
            }
        }
            [Fact]
        public void SelectingADiskShowsItsGeometryAndItsPartitionsInOneGroup()
        {
            using (var window = new Window())
            {
                window.Select(window.Root.Nodes[0]);

                // The same named labels serve every kind of node. For a disk, tTsc holds the
                // sector count and tS the size: 409600 × 512 bytes = 200 MB.
                Assert.Equal(new[] { "Disk # 0", "25", "255", "63", "512", "200 MB", "409600" },
                             new[] { "tPdn", "tC", "tH", "tSpt", "tBps", "tS", "tTsc" }.Select(window.Label));
                // The eight rows match disk 0's eight tree children, which are four partitions and
                // four free areas.
                Assert.Equal(8, window.List.Items.Count);
                // Distinct over the headers shows that every row went into the single group for
                // this disk, whose header is the name with the serial in brackets.
                Assert.Equal(new[] { "PhysicalDrive0 [12345678]" }, window.List.Items.Cast<ListViewItem>().Select(item => item.Group.Header).Distinct());
            }
        }

        [Fact]
        public void SelectingAPartitionShowsItsDetails()
        {
            using (var window = new Window())
            {
                // Nodes[2] is Partition 2, because free areas sit between the partitions in the
                // child list.
                window.Select(window.Root.Nodes[0].Nodes[2]);

                // For a partition the labels take other meanings: tC names the parent disk, tH the
                // file system, tSpt the start sector and tTsc the sector count. The size follows
                // from 40960 × 512 bytes = 20 MB.
                Assert.Equal(new[] { "Partition 2  [EXT2]", "Disk # 0", "[EXT2]", "81920", "512", "20 MB", "40960" },
                             new[] { "tPdn", "tC", "tH", "tSpt", "tBps", "tS", "tTsc" }.Select(window.Label));
                // The caption labels change along with the values, so tSh reads File System once a
                // partition is shown.
                Assert.Equal("File System", window.Label("tSh"));
            }
        }

        [Fact]
        public void SelectingTheRootListsEveryPartitionGroupedByDisk()
        {
            using (var window = new Window())
            {
                window.Select(window.Root);

                // The ten rows are disk 0's eight entries plus disk 1's two.
                Assert.Equal(10, window.List.Items.Count);
                // SubItems[2] holds the parent-disk text, so each row's group must match the disk
                // that row names.
                Assert.All(window.List.Items.Cast<ListViewItem>(), item =>
                    Assert.Equal(item.SubItems[2].Text == "Disk # 0" ? "PhysicalDrive0 [12345678]" : "PhysicalDrive1 [0BADF00D]", item.Group.Header));
            }
        }

        [Fact]
        public void AColumnClickSortsNumericallyAndASecondClickReverses()
        {
            using (var window = new Window())
            {
                window.Select(window.Root);
                // Column 4 holds start sectors in the root view. The ascending order is computed
                // up front as the reference.
                long[] starts = window.Column(4).Select(long.Parse).OrderBy(start => start).ToArray();
                // Sorting by column 0 first leaves column 4 out of numeric order, so the next
                // check proves the following click really sorts rather than finding the rows
                // already in order.
                window.ClickColumn(0);
                Assert.NotEqual(starts, window.Column(4).Select(long.Parse));

                // A first click on column 4 sorts it ascending by numeric value. A second click on
                // the same column reverses that order.
                window.ClickColumn(4);
                Assert.Equal(starts, window.Column(4).Select(long.Parse));
                window.ClickColumn(4);
                Assert.Equal(starts.Reverse(), window.Column(4).Select(long.Parse));
            }
        }
            [Fact]
        public void EachDriveGetsTheImageOfItsKind()
        {
            using (var window = new Window())
            {
                // The fixture's disk nodes are removed so that only the four drives injected below
                // produce nodes.
                window.Root.Nodes.Clear();
                // The first two drives share a model and differ only in MediaType, so media type
                // decides between the camcorder and hard-drive images. The floppy interface string
                // selects the floppy image, and a removable USB stick still counts as a hard
                // drive.
                Initiate.AlHardDrives = new ArrayList
                {
                    new FullDriveInfo { Index = 0, Model = "Canon PowerShot", SerialNumber = "1", MediaType = "RemovableMedia" },
                    new FullDriveInfo { Index = 1, Model = "Canon PowerShot", SerialNumber = "2", MediaType = "FixedMedia" },
                    new FullDriveInfo { Index = 2, Model = "Floppy", SerialNumber = "3", InterfaceType = "3 1/2-Inch Floppy Disk - 1.44 MB -512" },
                    new FullDriveInfo { Index = 3, Model = "USB Stick", SerialNumber = "4", MediaType = "RemovableMedia", InterfaceType = "USB" }
                };
                // The method is looked up on SystemPartition and invoked on MainForm's private
                // _initiate object, so that object must be a SystemPartition or derive from it.
                object initiate = typeof(MainForm).GetField("_initiate", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window.Form);
                typeof(SystemPartition).GetMethod("AddDriveInformationInTreeView", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(initiate, null);

                Assert.Equal(new[] { (int)Icons.Camcorder, (int)Icons.HardDrive, (int)Icons.FloppyDrive, (int)Icons.HardDrive },
                             window.Root.Nodes.Cast<TreeNode>().Select(node => node.ImageIndex));
            }
        }

        /// <summary>
        /// Each size is shown in the largest unit it reaches, keeping fractions. For example,
        /// 1048064 bytes is 1023.5 KB, and 1 TB minus 8 GB is 1016 GB rather than a fraction of a
        /// TB.
        /// </summary>
        [Theory]
        [InlineData(1023, "1023 Bytes")]
        [InlineData(1024, "1 KB")]
        [InlineData(1024L * 1024 - 512, "1023.5 KB")]
        [InlineData(1024L * 1024, "1 MB")]
        [InlineData(1024L * 1024 * 1024, "1 GB")]
        [InlineData(1024L * 1024 * 1024 * 1024 - 1024L * 1024 * 1024 * 8, "1016 GB")]
        [InlineData(1024L * 1024 * 1024 * 1024, "1 TB")]
        public void SizesTakeTheLargestUnitBelowTheNextStep(long bytes, string expected)
        {
            // Commas are turned into dots so the expected text matches whatever decimal separator
            // the current culture produces.
            Assert.Equal(expected, Initiate.SetSizeOfPartation(bytes).Replace(',', '.'));
        }

        [Fact]
        public void SerialsAndDiskNumbersAreParsedFromTheirText()
        {
            // For USB, the expected serial is the middle ampersand-separated field of the last
            // segment. For IDE, it is that whole segment with its ampersands removed. A null id
            // gives None.
            Assert.Equal("1234567", Initiate.ParseSerialFromDeviceId(@"USBSTOR\DISK&VEN_X\AB&1234567&0", "USB"));
            Assert.Equal("AB12345670", Initiate.ParseSerialFromDeviceId(@"IDE\DISK\AB&1234567&0", "IDE"));
            Assert.Equal("None", Initiate.ParseSerialFromDeviceId(null, "USB"));

            // GetParentDriveNumber reads the number after "Disk # " and gives -1 when that text is
            // not a number.
            var initiate = new Initiate(ref _list);
            Assert.Equal(3, initiate.GetParentDriveNumber("Disk # 3"));
            Assert.Equal(-1, initiate.GetParentDriveNumber("Disk # x"));
        }

        [Fact]
        public void NamesCompareOnTheShorterLengthAndInterfacesTellFloppies()
        {
            // CampareString compares only as many characters as the shorter string has, so a
            // prefix matches and an empty string matches anything. "Physical Drive" and "Physical
            // Disk 2" differ within the first 14 characters.
            Assert.True(Initiate.CampareString("Physical Drive", "Physical Drive 2"));
            Assert.True(Initiate.CampareString("", "anything"));
            Assert.False(Initiate.CampareString("Physical Drive", "Physical Disk 2"));
            // A floppy description of another size than the 3 1/2-inch one used above still maps
            // to FloppyDrive, while a plain interface name gives None.
            Assert.Equal(DevicesType.FloppyDrive, SystemPartition.GetDriveType("5 1/4-Inch Floppy Disk - 360 KB - 512"));
            Assert.Equal(DevicesType.None, SystemPartition.GetDriveType("IDE"));
        }

        [Fact]
        public void RowsCompareAsNumbersDatesOrTextAndNullsFirst()
        {
            // Every row puts the compared text in SubItems[1], matching Column = 1.
            Func<string, ListViewItem> row = text => new ListViewItem(new[] { "", text });
            var comparer = new ListViewItemComparer { Column = 1, ColumnDataType = "Numeric" };
            // Numeric compares values, so 9 sorts before 10. Text compares strings, where "9"
            // sorts after "10".
            Assert.True(comparer.Compare(row("9"), row("10")) < 0);
            comparer.ColumnDataType = "DateTime";
            // DateTime parses both values, so December sorts after February.
            Assert.True(comparer.Compare(row("2026-12-01"), row("2026-02-01")) > 0);
            comparer.ColumnDataType = "Text";
            Assert.True(comparer.Compare(row("9"), row("10")) > 0);
            comparer.SOrder = SortOrder.Descending;
            // Descending flips the sign of the text comparison.
            Assert.True(comparer.Compare(row("9"), row("10")) < 0);
            // A null row sorts before any row and two nulls are equal, even under Descending.
            Assert.True(comparer.Compare(null, row("1")) < 0);
            Assert.Equal(0, comparer.Compare(null, null));
        }
    }
}
