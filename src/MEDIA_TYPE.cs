/*
 * Values come from position: Unknown is 0, RemovableMedia 11 and FixedMedia 12, so inserting a
 * member shifts every later value.
 */
namespace WindowsInitiate
{
	public enum MEDIA_TYPE
	{
		Unknown,
		F5_1Pt2_512,
		F3_1Pt44_512,
		F3_2Pt88_512,
		F3_20Pt8_512,
		F3_720_512,
		F5_360_512,
		F5_320_512,
		F5_320_1024,
		F5_180_512,
		F5_160_512,
		RemovableMedia,
		FixedMedia,
		F3_120M_512,
		F3_640_512,
		F5_640_512,
		F5_720_512,
		F3_1Pt2_512,
		F3_1Pt23_1024,
		F5_1Pt23_1024,
		F3_128Mb_512,
		F3_230Mb_512,
		F8_256_128
	}
}
