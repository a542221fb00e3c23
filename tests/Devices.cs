using System;
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WindowsInitiate.Tests
{
    /// <summary>
    /// A devices folder of the stand-in machine in a new temporary folder, with SECURITY_DEVICES
    /// pointing at it; disk images are made there by the real tools.
    /// </summary>
    public class Devices : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "security-" + Guid.NewGuid().ToString("N"));

        public Devices()
        {
            Directory.CreateDirectory(Folder);
            Environment.SetEnvironmentVariable("SECURITY_DEVICES", Folder);
        }

        /// <summary>
        /// Runs a shell command in the folder; a failure fails the test.
        /// </summary>
        public void Run(string command)
        {
            var start = new ProcessStartInfo("bash", "-c \"" + command.Replace("\"", "\\\"") + "\"")
            {
                WorkingDirectory = Folder,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using (Process process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                process.WaitForExit();
                Assert.True(process.ExitCode == 0, command + ": " + output);
            }
        }

        public byte[] Read(string device, long offset, int count)
        {
            using (FileStream image = File.OpenRead(Path.Combine(Folder, device)))
            {
                byte[] bytes = new byte[count];
                image.Seek(offset, SeekOrigin.Begin);
                image.Read(bytes, 0, count);
                return bytes;
            }
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>
    /// Two disks: PhysicalDrive0 with two primary partitions and an extended one holding two
    /// logical ones, each followed by a gap of over 16384 sectors; PhysicalDrive1 with one.
    /// </summary>
    public class TwoDisks : Devices
    {
        public TwoDisks()
        {
            Run("truncate -s $((409600*512)) PhysicalDrive0 && sfdisk -q PhysicalDrive0 <<END\n" +
                "label: dos\nlabel-id: 0x12345678\n" +
                "start=2048, size=40960, type=6\nstart=81920, size=40960, type=83\n" +
                "start=163840, size=163840, type=5\nstart=165888, size=40960, type=83\nstart=247808, size=40960, type=6\nEND\n" +
                "mkfs.fat -F 16 --offset 2048 PhysicalDrive0 20480 && mkfs.fat -F 16 --offset 247808 PhysicalDrive0 20480 && " +
                "mke2fs -q -F -t ext2 -b 1024 -E offset=$((81920*512)) PhysicalDrive0 20480 && " +
                "mke2fs -q -F -t ext2 -b 1024 -E offset=$((165888*512)) PhysicalDrive0 20480");
            Run("truncate -s $((102400*512)) PhysicalDrive1 && echo 'label: dos\nlabel-id: 0x0BADF00D\nstart=2048, size=40960, type=6' | sfdisk -q PhysicalDrive1 && " +
                "mkfs.fat -F 16 --offset 2048 PhysicalDrive1 20480");
        }
    }
}
