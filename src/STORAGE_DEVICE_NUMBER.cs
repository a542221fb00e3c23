namespace WindowsInitiate
{
	/// <summary>
	/// Mirrors Windows STORAGE_DEVICE_NUMBER, the answer to the device-number query: the device
	/// type code, the disk number and the partition number (0 for a whole disk).
	/// </summary>
	internal struct STORAGE_DEVICE_NUMBER
	{
		public DeviceType DeviceType;

		public uint DeviceNumber;

		public uint PartitionNumber;
	}
}
