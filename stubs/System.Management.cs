// Stand-in for System.Management (WMI), compiled into Security only off Windows, where Mono's
// searcher throws. It answers from the devices folder (SECURITY_DEVICES, default ./devices) as WMI
// answers from the machine: each disk image PhysicalDriveN there is one Win32_DiskDrive. The
// machine has no drive letters, so every other class has no objects.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    /// <summary>
    /// Runs a WQL query over the devices folder.
    /// </summary>
    public class ManagementObjectSearcher
    {
        private readonly string _query;

        public ManagementObjectSearcher(string query)
        {
            _query = query;
        }

        /// <summary>
        /// Win32_DiskDrive objects ordered by Index; a WHERE Property='value' clause filters them.
        /// </summary>
        public ManagementObject[] Get()
        {
            string folder = Environment.GetEnvironmentVariable("SECURITY_DEVICES");
            if (string.IsNullOrEmpty(folder)) folder = "devices";
            if (!Regex.IsMatch(_query, @"\bFROM\s+Win32_DiskDrive\b", RegexOptions.IgnoreCase) || !Directory.Exists(folder))
                return new ManagementObject[0];
            Match where = Regex.Match(_query, @"\bWHERE\s+(\w+)\s*=\s*'([^']*)'", RegexOptions.IgnoreCase);
            return Directory.GetFiles(folder, "PhysicalDrive*")
                .Where(path => Regex.IsMatch(Path.GetFileName(path), @"^PhysicalDrive\d+$"))
                .Select(path => DiskDrive(path))
                .Where(disk => !where.Success || disk[where.Groups[1].Value].ToString() == where.Groups[2].Value)
                .OrderBy(disk => (uint)disk["Index"])
                .ToArray();
        }

        private static ManagementObject DiskDrive(string path)
        {
            string name = Path.GetFileName(path);
            byte[] bootRecord = new byte[512];
            long length;
            using (FileStream image = File.OpenRead(path))
            {
                length = image.Length;
                image.Read(bootRecord, 0, bootRecord.Length);
            }
            // WMI gives an ATA serial as the hex of its characters with each pair swapped.
            string signature = BitConverter.ToUInt32(bootRecord, 440).ToString("X8");
            string serial = "";
            for (int i = 0; i < signature.Length; i += 2)
                serial += ((int)signature[i + 1]).ToString("x2") + ((int)signature[i]).ToString("x2");
            return new ManagementObject(new Dictionary<string, object>
            {
                { "Index", uint.Parse(name.Substring("PhysicalDrive".Length)) },
                { "Model", name },
                { "BytesPerSector", 512u },
                { "SectorsPerTrack", 63u },
                { "TracksPerCylinder", 255u },
                { "TotalCylinders", (ulong)(length / (512 * 63 * 255)) },
                { "MediaType", "Fixed hard disk media" },
                { "InterfaceType", "IDE" },
                { "PNPDeviceID", @"IDE\DISK" + name + @"\" + signature },
                { "SerialNumber", serial }
            });
        }
    }

    /// <summary>
    /// One WMI object: its properties by name. A name it lacks throws.
    /// </summary>
    public class ManagementObject
    {
        private readonly Dictionary<string, object> _properties;

        internal ManagementObject(Dictionary<string, object> properties)
        {
            _properties = properties;
        }

        public object this[string propertyName]
        {
            get { return _properties[propertyName]; }
        }
    }
}
