using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
namespace WindowsInitiate
{
	/// <summary>
	/// Converts between marshalled structs and byte buffers. Byte layout comes from Marshal, so
	/// changing a field's order, type or Pack breaks buffers already saved.
	/// </summary>
	public class StructToBuffer
	{
		/// <summary>
		/// Appends obj's marshalled bytes to the end of stream.
		/// </summary>
		public static void StructureToByteArray(object obj, ref MemoryStream stream)
		{
			byte[] array = new byte[Marshal.SizeOf(obj)];
			GCHandle gCHandle = GCHandle.Alloc(array, GCHandleType.Pinned);
			IntPtr destination = gCHandle.AddrOfPinnedObject();
			Marshal.StructureToPtr(obj, destination, true);
			stream.Write(array, 0, array.Length);
			gCHandle.Free();
		}

		/// <summary>
		/// Replaces buffer with a new array; the array the caller passed in is never written.
		/// </summary>
		public static void StructureToByteArray(object obj, ref byte[] buffer)
		{
			buffer = new byte[Marshal.SizeOf(obj)];
			GCHandle gCHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			IntPtr destination = gCHandle.AddrOfPinnedObject();
			Marshal.StructureToPtr(obj, destination, true);
			gCHandle.Free();
		}

		public static byte[] StructureToByteArray(object obj)
		{
			byte[] array = new byte[Marshal.SizeOf(obj)];
			GCHandle gCHandle = GCHandle.Alloc(array, GCHandleType.Pinned);
			IntPtr destination = gCHandle.AddrOfPinnedObject();
			Marshal.StructureToPtr(obj, destination, true);
			gCHandle.Free();
			return array;
		}

		/// <summary>
		/// Writes the list elements back to back with no count or separator, so a reader must get
		/// the count elsewhere.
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
			StructureToByteArray((object)obj.SaveDriveInfo, ref memoryStream);
			StructToBuffer.GetByteArrayOfLogicalDrives(obj.LogicalDrive, ref memoryStream);
			return memoryStream.ToArray();
		}

		/// <summary>
		/// The counts are set before obj is written, so the header tells GetReprotGUIValue how many
		/// records follow. The sections must stay in the order bad sectors, jumps, log entries,
		/// because that is the order they are read.
		/// </summary>
		public static void StructureToByteArray(ReprotGUIValue obj, ref MemoryStream getData)
		{
			// An empty list leaves obj's flag and count as they were passed in.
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
		/// Reads the header, then each flagged section at a running offset. Example: with 3
		/// bad-sector records of 20 bytes each, the jump section starts 60 bytes after the header.
		/// A list whose flag is clear keeps its current contents.
		/// </summary>
		public static ReportSaveData GetReprotGUIValue(byte[] buffer)
		{
			ReportSaveData result = default(ReportSaveData);
			int num = Marshal.SizeOf(typeof(ReportSaveData));
			byte[] driveArray = new byte[num];
			Buffer.BlockCopy(buffer, 0, driveArray, 0, num);
			object obj = default(ReportSaveData);
			StructToBuffer.ByteArrayToStructure(driveArray, ref obj);
			result = (ReportSaveData)obj;
			if (result.isBadSectorInformation)
			{
				object tempObject = default(GetBadSectorInformation);
				int num2 = (int)result.sizeBadSectorInformation * Marshal.SizeOf(typeof(GetBadSectorInformation));
				byte[] array = new byte[num2];
				Buffer.BlockCopy(buffer, num, array, 0, num2);
				CloningInformation.BadSectorInfo = StructToBuffer.GetArrayListofGivenObject(array, tempObject);
				// Moves the offset so the next section starts after this one.
				num += num2;
			}
			if (result.isJumpInformation)
			{
				object tempObject2 = default(GetJumpInformation);
				int num3 = (int)result.sizeJumpInformation * Marshal.SizeOf(typeof(GetJumpInformation));
				byte[] array2 = new byte[num3];
				Buffer.BlockCopy(buffer, num, array2, 0, num3);
				CloningInformation.JumpInfo = StructToBuffer.GetArrayListofGivenObject(array2, tempObject2);
				num += num3;
			}
			if (result.isLogInformation)
			{
				object tempObject3 = default(LogReport.SaveSectorRange);
				int num4 = (int)result.sizeLogInformation * Marshal.SizeOf(typeof(LogReport.SaveSectorRange));
				byte[] array3 = new byte[num4];
				Buffer.BlockCopy(buffer, num, array3, 0, num4);
				// The log section is last, so the offset is not advanced.
				CloningInformation.LogInfo = StructToBuffer.GetArrayListofGivenObject(array3, tempObject3);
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
			int num = Marshal.SizeOf(typeof(FullDriveInfo));
			byte[] driveArray = new byte[num];
			Buffer.BlockCopy(buffer, 0, driveArray, 0, num);
			object obj = default(FullDriveInfo);
			StructToBuffer.ByteArrayToStructure(driveArray, ref obj);
			result.SaveDriveInfo = (FullDriveInfo)obj;
			byte[] array = new byte[buffer.Length - num];
			Buffer.BlockCopy(buffer, num, array, 0, array.Length);
			result.LogicalDrive = StructToBuffer.GetLogicalDrive(array);
			return result;
		}

		/// <summary>
		/// PtrToStructure needs a pointer, so the bytes go through unmanaged memory. obj supplies
		/// only the target type, so it must be a non-null boxed value. bytearray must be at least
		/// as long as that type.
		/// </summary>
		public static void ByteArrayToStructure(byte[] bytearray, ref object obj)
		{
			IntPtr intPtr = Marshal.AllocHGlobal(bytearray.Length);
			Marshal.Copy(bytearray, 0, intPtr, bytearray.Length);
			obj = Marshal.PtrToStructure(intPtr, obj.GetType());
			Marshal.FreeHGlobal(intPtr);
		}

		/// <summary>
		/// Same as the ref overload, but returns the new object.
		/// </summary>
		public static object ByteArrayToStructure(byte[] bytearray, object obj)
		{
			IntPtr intPtr = Marshal.AllocHGlobal(bytearray.Length);
			Marshal.Copy(bytearray, 0, intPtr, bytearray.Length);
			obj = Marshal.PtrToStructure(intPtr, obj.GetType());
			Marshal.FreeHGlobal(intPtr);
			return obj;
		}

		/// <summary>
		/// Splits the buffer into records of tempObject's marshalled size and drops any partial
		/// tail. One unmanaged block is reused for every record, and the list holds boxed structs.
		/// </summary>
		private static ArrayList GetArrayListofGivenObject(byte[] driveArray, object tempObject)
		{
			ArrayList arrayList = new ArrayList();
			int num = Marshal.SizeOf(tempObject);
			IntPtr intPtr = Marshal.AllocHGlobal(num);
			byte[] array = new byte[num];
			for (int i = 0; i < driveArray.Length / num; i++)
			{
				Buffer.BlockCopy(driveArray, i * num, array, 0, num);
				Marshal.Copy(array, 0, intPtr, array.Length);
				arrayList.Add(Marshal.PtrToStructure(intPtr, tempObject.GetType()));
			}
			Marshal.FreeHGlobal(intPtr);
			return arrayList;
		}

		/// <summary>
		/// Same splitting as GetArrayListofGivenObject, typed as a PartitionInfo array.
		/// </summary>
		private static PartitionInfo[] GetLogicalDrive(byte[] driveArray)
		{
			int num = Marshal.SizeOf(typeof(PartitionInfo));
			PartitionInfo[] array = new PartitionInfo[driveArray.Length / num];
			IntPtr intPtr = Marshal.AllocHGlobal(num);
			byte[] array2 = new byte[num];
			object obj = default(PartitionInfo);
			for (int i = 0; i < array.Length; i++)
			{
				Buffer.BlockCopy(driveArray, i * num, array2, 0, num);
				Marshal.Copy(array2, 0, intPtr, array2.Length);
				ref PartitionInfo ptr = ref array[i];
				ptr = (PartitionInfo)Marshal.PtrToStructure(intPtr, obj.GetType());
			}
			Marshal.FreeHGlobal(intPtr);
			return array;
		}
	}
}
