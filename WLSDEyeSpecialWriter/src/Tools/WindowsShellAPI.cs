/*
 * Declares the shell32 SHGetFileInfo import, with its SHFILEINFO result structure and SHGFI
 * request flags, for looking up a file's icon and type name.
 */
using System;
using System.Runtime.InteropServices;

namespace WLSDEyeSpecialWriter.Tools
{
	// <summary>
	// シェルAPI(shell32)の呼び出し。
	// </summary>
	public static class WindowsShellAPI
	{
		// <summary>
		// ファイル情報。
		// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		public struct SHFILEINFO
		{
			public IntPtr hIcon;
			public int iIcon;
			public uint dwAttributes;
			/// <summary>
			/// The fixed sizes 260 and 80 mirror the native structure's character buffers, so the
			/// marshaled layout matches what shell32 writes into it.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
			public string szDisplayName;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
			public string szTypeName;
		}

		// <summary>
		// 取得する情報のフラグ。
		// </summary>
		[Flags]
		public enum SHGFI : uint
		{
			SHGFI_SMALLICON = 0x000000001,
			SHGFI_ICON = 0x000000100,
			SHGFI_TYPENAME = 0x000000400,
		}

		[DllImport("shell32.dll", CharSet = CharSet.Auto)]
		public static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, out SHFILEINFO psfi, uint cbFileInfo, SHGFI uFlags);
	}
}
