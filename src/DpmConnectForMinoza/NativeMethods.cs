using System;
using System.Runtime.InteropServices;
using Zentevik.GALNENIA.SpeechExec;

namespace Zentevik.DpmConnectForMinoza
{
	internal class NativeMethods
	{
		/// <summary>
		/// Shared length of the text fields; it sets both the SizeConst of those struct fields and
		/// the arrays allocated for them, so the two must stay equal.
		/// </summary>
		internal const int Dpm2HeaderOtherSize = 30;

		/// <summary>
		/// Created once by the static constructor; the internal setter lets another instance
		/// replace it.
		/// </summary>
		public static NativeMethods I { get; internal set; }

		static NativeMethods()
		{
			I = new NativeMethods();
		}

		protected NativeMethods()
		{
		}

		#region native definitions

		/// <summary>
		/// Private; reached only through EnabledThirdPartyDevices.
		/// </summary>
		[DllImport("DPMCtrl.dll")]
		static extern void Dispose();

		/// <summary>
		/// LPStr passes the path as an ANSI string, so characters outside the system code page may
		/// not survive; the header goes by ref so the native side can fill it in.
		/// </summary>
		[DllImport("SpeechExecSpcapi")]
		static extern int SMSPCReadDPM2Header([In] [MarshalAs(UnmanagedType.LPStr)] string szDPM2FileName, ref Dpm2Header pDPM2Header);

		[DllImport("SpeechExecSpcapi")]
		public static extern int SMSPCWriteDPM2Header([In] [MarshalAs(UnmanagedType.LPStr)] string szDPM2FileName, ref Dpm2Header pDPM2Header);

		#endregion

		/// <summary>
		/// Its only effect here is the call into the Dispose exported by DPMCtrl.dll.
		/// </summary>
		public virtual void EnabledThirdPartyDevices()
		{
			NativeMethods.Dispose();
		}

		/// <summary>
		/// The array fields are created at the lengths their SizeConst gives, and dwSize is set to
		/// the marshalled size of the struct before it reaches native code.
		/// </summary>
		private NativeMethods.Dpm2Header CreateEmptyDpm2Header()
		{
			return new NativeMethods.Dpm2Header
			       	{
			       		szAuthorId = new byte[16],
			       		szDictationStartDate = new sbyte[6],
			       		szDictationStartTime = new sbyte[6],
			       		szDictationEndDate = new sbyte[6],
			       		szDictationEndTime = new sbyte[6],
			       		szLengthOfDictation = new sbyte[6],
			       		szMACAddress = new sbyte[8],
			       		szFirmwareVersion = new sbyte[4],
			       		szDownloadDate = new sbyte[6],
			       		szDownloadTime = new sbyte[6],
			       		szBarcodeString = new byte[NativeMethods.Dpm2HeaderOtherSize],
			       		szKeyword1Usage = new byte[NativeMethods.Dpm2HeaderOtherSize],
			       		szKeyword1String = new byte[NativeMethods.Dpm2HeaderOtherSize],
			       		szKeyword2Usage = new byte[NativeMethods.Dpm2HeaderOtherSize],
			       		szKeyword2String = new byte[NativeMethods.Dpm2HeaderOtherSize],
			       		szKeyword3Usage = new byte[NativeMethods.Dpm2HeaderOtherSize],
			       		szKeyword3String = new byte[NativeMethods.Dpm2HeaderOtherSize],
			       		szKeyword4Usage = new byte[NativeMethods.Dpm2HeaderOtherSize],
			       		szKeyword4String = new byte[NativeMethods.Dpm2HeaderOtherSize],
			       		szKeyword5Usage = new byte[NativeMethods.Dpm2HeaderOtherSize],
			       		szKeyword5String = new byte[NativeMethods.Dpm2HeaderOtherSize],
			       		szUserString1 = new byte[NativeMethods.Dpm2HeaderOtherSize],
			       		szUserString2 = new byte[NativeMethods.Dpm2HeaderOtherSize],
			       		dwSize = (uint)Marshal.SizeOf(typeof(NativeMethods.Dpm2Header))
			       	};
		}

		internal virtual Dpm2Header? ReadDpm2Header(string dpm2FilePath)
		{
			Trace.LogEnter("NativeMethods", "ReadDpm2Header", "{0}", dpm2FilePath);

			var dpmHeader = CreateEmptyDpm2Header();
			var result = NativeMethods.SMSPCReadDPM2Header(dpm2FilePath, ref dpmHeader);
			// A non-zero result returns null, so callers only learn that the read failed, not its
			// code.
			if (result != 0) return null;

			return dpmHeader;
		}

		internal virtual void WriteEolInDpm2Header(string dpm2FilePath)
		{
			Trace.LogEnter("NativeMethods", "WriteEolInDpm2Header", "{0}", dpm2FilePath);

			// The header is read first so the write carries the fields just read, with only bEOL
			// set to 1.
			var dpmHeader = CreateEmptyDpm2Header();
			var result = NativeMethods.SMSPCReadDPM2Header(dpm2FilePath, ref dpmHeader);
			// If the header cannot be read nothing is written.
			if (result != 0) return;

			dpmHeader.bEOL = 1;
			NativeMethods.SMSPCWriteDPM2Header(dpm2FilePath, ref dpmHeader);
		}

		#region dpm2 definitions

		/// <summary>
		/// Fields are marshalled in declaration order, since C# structs default to sequential
		/// layout; reordering a field or changing a SizeConst shifts every later offset and the
		/// size stored in dwSize.
		/// </summary>
		internal struct Dpm2Header
		{
			/*	1 */		public uint			dwSize;
			/*	2 */		public uint			dwLicenseeId;
			/*	3 */		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)] public byte[]		szAuthorId;
			/*	4 */		public uint 		dwJobNumber;
			/*	5 */		public byte			bDictation;
			/*	6 */		public byte			bEOL;
			/*	7 */		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)] public sbyte[]	szDictationStartDate;
			/*	8 */		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)] public sbyte[]	szDictationStartTime;
			/*	9 */		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)] public sbyte[]	szDictationEndDate;
			/*	10 */		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)] public sbyte[]	szDictationEndTime;
			/*	11 */		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)] public sbyte[]	szLengthOfDictation;
			/*	12 */		public byte		bPriorityLevel;
			/*	13 */		public UInt16		wHeader2VersionID;
			/*	14 */		public UInt16		wUSBProductID;
			/*	15 */		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] public sbyte[]	szMACAddress;
			/*	16 */		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public sbyte[]	szFirmwareVersion;
			/*	17 */		public UInt16		wCompressionMode;
			/*	18 */		public uint			dwExactLengthOfDictation;
			/*	19 */		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)] public sbyte[]	szDownloadDate;
			/*	20 */		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)] public sbyte[]	szDownloadTime;
			/*	21 */		[MarshalAs(UnmanagedType.ByValArray, SizeConst = NativeMethods.Dpm2HeaderOtherSize)] public byte[]		szBarcodeString;
			/*	22 */		[MarshalAs(UnmanagedType.ByValArray, SizeConst = NativeMethods.Dpm2HeaderOtherSize)] public byte[]		szKeyword1Usage;
			/*	23 */		[MarshalAs(UnmanagedType.ByValArray, SizeConst = NativeMethods.Dpm2HeaderOtherSize)] public byte[]		szKeyword1String;
			/*	24 */		[MarshalAs(UnmanagedType.ByValArray, SizeConst = NativeMethods.Dpm2HeaderOtherSize)] public byte[]		szKeyword2Usage;
			/*	25 */		[MarshalAs(UnmanagedType.ByValArray, SizeConst = NativeMethods.Dpm2HeaderOtherSize)] public byte[]		szKeyword2String;
			/*	26 */		[MarshalAs(UnmanagedType.ByValArray, SizeConst = NativeMethods.Dpm2HeaderOtherSize)] public byte[]		szKeyword3Usage;
			/*	27 */		[MarshalAs(UnmanagedType.ByValArray, SizeConst = NativeMethods.Dpm2HeaderOtherSize)] public byte[]		szKeyword3String;
			/*	28 */		[MarshalAs(UnmanagedType.ByValArray, SizeConst = NativeMethods.Dpm2HeaderOtherSize)] public byte[]		szKeyword4Usage;
			/*	29 */		[MarshalAs(UnmanagedType.ByValArray, SizeConst = NativeMethods.Dpm2HeaderOtherSize)] public byte[]		szKeyword4String;
			/*	30 */		[MarshalAs(UnmanagedType.ByValArray, SizeConst = NativeMethods.Dpm2HeaderOtherSize)] public byte[]		szKeyword5Usage;
			/*	31 */		[MarshalAs(UnmanagedType.ByValArray, SizeConst = NativeMethods.Dpm2HeaderOtherSize)] public byte[]		szKeyword5String;
			/*	32 */		[MarshalAs(UnmanagedType.ByValArray, SizeConst = NativeMethods.Dpm2HeaderOtherSize)] public byte[]		szUserString1;
			/*	33 */		[MarshalAs(UnmanagedType.ByValArray, SizeConst = NativeMethods.Dpm2HeaderOtherSize)] public byte[]		szUserString2;
			/*	34 */		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 300)] public sbyte[]	szTemp;
		}

		#endregion
	}
}
