/*
 * Converts marshal-compatible structs to and from raw byte arrays for saved drive and report data.
 * Writing pins a byte array sized by Marshal.SizeOf and lets Marshal.StructureToPtr fill it;
 * reading copies bytes into unmanaged memory and calls Marshal.PtrToStructure. Composite layouts
 * are a fixed-size header followed by back-to-back fixed-size records, so readers find each
 * section by size arithmetic alone. Reports also carry the three static CloningInformation lists:
 * saving reads their counts into the header, and loading replaces them.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
namespace WindowsInitiate
{
	public class StructToBuffer
	{
		/// <summary>
		/// Appends the struct's marshalled bytes at the stream's current position; the reference
		/// itself is never reassigned.
		/// </summary>
		public static void StructureToByteArray(object obj, ref MemoryStream stream)
		{
			byte[] bytes = new byte[Marshal.SizeOf(obj)];
			// Pinning keeps the array from moving while StructureToPtr writes through its address.
			GCHandle handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
			Marshal.StructureToPtr(obj, handle.AddrOfPinnedObject(), true);
			stream.Write(bytes, 0, bytes.Length);
			handle.Free();
		}

		/// <summary>
		/// Replaces the caller's buffer with a new array of exactly the struct's size; any array
		/// passed in is discarded, not filled.
		/// </summary>
		public static void StructureToByteArray(object obj, ref byte[] buffer)
		{
			buffer = new byte[Marshal.SizeOf(obj)];
			GCHandle handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			Marshal.StructureToPtr(obj, handle.AddrOfPinnedObject(), true);
			handle.Free();
		}

		public static byte[] StructureToByteArray(object obj)
		{
			byte[] bytes = new byte[Marshal.SizeOf(obj)];
			GCHandle handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
			Marshal.StructureToPtr(obj, handle.AddrOfPinnedObject(), true);
			handle.Free();
			return bytes;
		}

		/// <summary>
		/// Writes every element of any ArrayList in index order, each at its own marshalled size;
		/// an empty list writes nothing.
		/// </summary>
		private static void GetByteArrayOfLogicalDrives(ArrayList tempArray, ref MemoryStream stream)
		{
			for (int i = 0; i < tempArray.Count; i++)
			{
				StructureToByteArray(tempArray[i], ref stream);
			}
		}

		/// <summary>
		/// Layout is one FullDriveInfo followed by every PartitionInfo. When read back, the
		/// partition count comes from the remaining length.
		/// </summary>
		public static byte[] StructureToByteArray(SaveFullDriveInfoForFile obj)
		{
			MemoryStream memoryStream = new MemoryStream();
			StructureToByteArray(obj.SaveDriveInfo, ref memoryStream);
			StructToBuffer.GetByteArrayOfLogicalDrives(obj.LogicalDrive, ref memoryStream);
			// ToArray returns only the bytes written, not the stream's spare capacity.
			return memoryStream.ToArray();
		}

		/// <summary>
		/// Saves a report as its header followed by the bad-sector, jump and log records, in the
		/// same order GetReprotGUIValue reads them.
		/// </summary>
		public static void StructureToByteArray(ReprotGUIValue obj, ref MemoryStream getData)
		{
			// Counts go into the header before it is serialized so the reader knows how many
			// records follow; an empty list leaves its flag and size as passed in.
			if (CloningInformation.BadSectorInfo.Count > 0)
			{
				obj.RptData.isBadSectorInformation = true;
				obj.RptData.sizeBadSectorInformation = (uint)CloningInformation.BadSectorInfo.Count;
			}
			if (CloningInformation.JumpInfo.Count > 0)
			{
				obj.RptData.isJumpInformation = true;
				obj.RptData.sizeJumpInformation = (uint)CloningInformation.JumpInfo.Count;
			}
			if (CloningInformation.LogInfo.Count > 0)
			{
				obj.RptData.isLogInformation = true;
				obj.RptData.sizeLogInformation = (uint)CloningInformation.LogInfo.Count;
			}
			// Casting to object selects the general overload instead of calling this one again.
			StructureToByteArray((object)obj, ref getData);
			if (CloningInformation.BadSectorInfo.Count > 0)
			{
				StructToBuffer.GetByteArrayOfLogicalDrives(CloningInformation.BadSectorInfo, ref getData);
			}
			if (CloningInformation.JumpInfo.Count > 0)
			{
				StructToBuffer.GetByteArrayOfLogicalDrives(CloningInformation.JumpInfo, ref getData);
			}
			if (CloningInformation.LogInfo.Count > 0)
			{
				StructToBuffer.GetByteArrayOfLogicalDrives(CloningInformation.LogInfo, ref getData);
			}
		}

		/// <summary>
		/// Decodes the header from the first Marshal.SizeOf(ReportSaveData) bytes, then reads each
		/// flagged section in turn, advancing offset by count times record size. For example, three
		/// bad-sector records of 20 bytes each (two 8-byte longs plus a 4-byte marshalled bool) put
		/// the jump section 60 bytes after the header.
		/// </summary>
		public static ReportSaveData GetReprotGUIValue(byte[] buffer)
		{
			int offset = Marshal.SizeOf(typeof(ReportSaveData));
			byte[] header = new byte[offset];
			Buffer.BlockCopy(buffer, 0, header, 0, offset);
			// The boxed default gives ByteArrayToStructure the target type through GetType.
			object obj = default(ReportSaveData);
			StructToBuffer.ByteArrayToStructure(header, ref obj);
			ReportSaveData result = (ReportSaveData)obj;
			if (result.isBadSectorInformation)
			{
				int length = (int)result.sizeBadSectorInformation * Marshal.SizeOf(typeof(GetBadSectorInformation));
				byte[] section = new byte[length];
				Buffer.BlockCopy(buffer, offset, section, 0, length);
				// The shared list is replaced outright; a section whose flag is false leaves the
				// earlier list in place.
				CloningInformation.BadSectorInfo = StructToBuffer.GetArrayListofGivenObject(section, default(GetBadSectorInformation));
				offset += length;
			}
			if (result.isJumpInformation)
			{
				int length = (int)result.sizeJumpInformation * Marshal.SizeOf(typeof(GetJumpInformation));
				byte[] section = new byte[length];
				Buffer.BlockCopy(buffer, offset, section, 0, length);
				CloningInformation.JumpInfo = StructToBuffer.GetArrayListofGivenObject(section, default(GetJumpInformation));
				offset += length;
			}
			if (result.isLogInformation)
			{
				int length = (int)result.sizeLogInformation * Marshal.SizeOf(typeof(LogReport.SaveSectorRange));
				byte[] section = new byte[length];
				Buffer.BlockCopy(buffer, offset, section, 0, length);
				// No offset advance follows the last section, so any trailing bytes are ignored.
				CloningInformation.LogInfo = StructToBuffer.GetArrayListofGivenObject(section, default(LogReport.SaveSectorRange));
			}
			return result;
		}

		/// <summary>
		/// Partition count is (buffer.Length minus the FullDriveInfo size) divided by the
		/// PartitionInfo size. A trailing partial record is ignored.
		/// </summary>
		public static GetFullDriveInfoForFile GetFullDriveInfoForFile(byte[] buffer)
		{
			GetFullDriveInfoForFile result = default(GetFullDriveInfoForFile);
			int driveSize = Marshal.SizeOf(typeof(FullDriveInfo));
			byte[] driveArray = new byte[driveSize];
			Buffer.BlockCopy(buffer, 0, driveArray, 0, driveSize);
			object obj = default(FullDriveInfo);
			StructToBuffer.ByteArrayToStructure(driveArray, ref obj);
			result.SaveDriveInfo = (FullDriveInfo)obj;
			// A buffer shorter than FullDriveInfo gives a negative length here, and the array
			// allocation throws.
			byte[] partitions = new byte[buffer.Length - driveSize];
			Buffer.BlockCopy(buffer, driveSize, partitions, 0, partitions.Length);
			result.LogicalDrive = StructToBuffer.GetLogicalDrive(partitions);
			return result;
		}

		/// <summary>
		/// Copies the bytes to unmanaged memory and builds a new boxed struct of obj's runtime
		/// type, so obj must not be null. The array must hold at least the struct's marshalled
		/// size.
		/// </summary>
		public static void ByteArrayToStructure(byte[] bytearray, ref object obj)
		{
			IntPtr memory = Marshal.AllocHGlobal(bytearray.Length);
			Marshal.Copy(bytearray, 0, memory, bytearray.Length);
			obj = Marshal.PtrToStructure(memory, obj.GetType());
			// The memory is freed only after PtrToStructure has copied everything into the managed
			// object.
			Marshal.FreeHGlobal(memory);
		}

		/// <summary>
		/// Does the same as above but returns the new object, leaving the caller's variable
		/// unchanged.
		/// </summary>
		public static object ByteArrayToStructure(byte[] bytearray, object obj)
		{
			IntPtr memory = Marshal.AllocHGlobal(bytearray.Length);
			Marshal.Copy(bytearray, 0, memory, bytearray.Length);
			obj = Marshal.PtrToStructure(memory, obj.GetType());
			Marshal.FreeHGlobal(memory);
			return obj;
		}

		/// <summary>
		/// Splits the array into records of tempObject's marshalled size and unmarshals each one
		/// into a new boxed struct. Integer division drops a trailing partial record, and an empty
		/// array yields an empty list.
		/// </summary>
		private static ArrayList GetArrayListofGivenObject(byte[] driveArray, object tempObject)
		{
			ArrayList arrayList = new ArrayList();
			int recordSize = Marshal.SizeOf(tempObject);
			// One unmanaged buffer the size of a single record is reused for every iteration.
			IntPtr memory = Marshal.AllocHGlobal(recordSize);
			byte[] record = new byte[recordSize];
			for (int i = 0; i < driveArray.Length / recordSize; i++)
			{
				Buffer.BlockCopy(driveArray, i * recordSize, record, 0, recordSize);
				Marshal.Copy(record, 0, memory, record.Length);
				arrayList.Add(Marshal.PtrToStructure(memory, tempObject.GetType()));
			}
			Marshal.FreeHGlobal(memory);
			return arrayList;
		}

		/// <summary>
		/// Uses the same slicing as GetArrayListofGivenObject, typed to PartitionInfo. Three full
		/// records plus 10 extra bytes give (3R+10)/R = 3 entries, where R is the record size.
		/// </summary>
		private static PartitionInfo[] GetLogicalDrive(byte[] driveArray)
		{
			int recordSize = Marshal.SizeOf(typeof(PartitionInfo));
			PartitionInfo[] partitions = new PartitionInfo[driveArray.Length / recordSize];
			IntPtr memory = Marshal.AllocHGlobal(recordSize);
			byte[] record = new byte[recordSize];
			for (int i = 0; i < partitions.Length; i++)
			{
				Buffer.BlockCopy(driveArray, i * recordSize, record, 0, recordSize);
				Marshal.Copy(record, 0, memory, record.Length);
				partitions[i] = (PartitionInfo)Marshal.PtrToStructure(memory, typeof(PartitionInfo));
			}
			Marshal.FreeHGlobal(memory);
			return partitions;
		}
	}
}
