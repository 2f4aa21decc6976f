/*
 * Folder notification scope bits; All is Remote | Local, so 1 | 2 = 3.
 */
using System;

namespace OpenNETCF.WindowsCE.POOM
{
	[FlagsAttribute()]
	enum PIMFolderNotification
	{
		Remote = 0x00000001,
		Local = 0x00000002,
		All = 0x00000003
	}
}
