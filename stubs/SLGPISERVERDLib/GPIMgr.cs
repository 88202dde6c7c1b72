// Stand-in for the GPI server COM library (coclass SLGPIMgr): the manager of the GPI inputs and
// outputs of the boards' GPI hardware. No GPI hardware is here: the lines are named by the
// environment variable SLGPI_LINES, "name:Type;name:Type" with Type a CGPITypes name without
// "GPIT_" (e.g. "Start:InputBool;Stop:InputBool;Tally:OutputBool"); unset, there is no line.
// A line's object (SLGPILine, GPILine.cs) keeps its level in a file of SLGPI_DIR.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace SLGPISERVERDLib
{
	/// <summary>GPI types; the numbering is the one SLGPIFace.Types (013) casts from, bit i of a Rescan mask is type i.</summary>
	public enum CGPITypes
	{
		GPIT_OutputBool = 0,
		GPIT_InputBool = 1,
		GPIT_OutputHandle = 2,
		GPIT_InputHandle = 3,
		GPIT_Sensor = 4,
		GPIT_SynchroByOr = 5,
		GPIT_SynchroByAnd = 6,
		GPIT_SynchroByExcl = 7,
		GPIT_InputWheel = 8,
		GPIT_OutputText = 9,
		GPIT_OutputCommand = 10,
		GPIT_InputCommand = 11,
		GPIT_AutoDetect = 12,
		GPIT_TotalTypes = 13
	}

	/// <summary>Additional text properties of a GPI.</summary>
	public enum CGPIAddInfoType
	{
		GPIA_LongDescr = 0,
		GPIA_Custom1 = 1
	}

	/// <summary>An input line: counters of its rising and falling edges and its current level.</summary>
	public partial interface ISLInputGPI
	{
		void GetEventsNames(out string pUpEventName, out string pDownEventName);
		void GetStats(out int pCountUp, out int pCountDown, out int pCurrentStateUp);
	}

	/// <summary>
	/// An input GPI object as 014 (FDPlayer4VJ) declares it: the same counters as ISLInputGPI.GetStats,
	/// passed by reference (its tests implement it so).
	/// </summary>
	public partial interface SLGPI
	{
		void GetStats(ref int pCountUp, ref int pCountDown, ref int pCurrentStateUp);
	}

	public partial interface ISLInputGPITime
	{
		void GetLastChangeTime(out uint pTimeInMsUp, out uint pTimeInMsDown);
	}

	public partial interface ISLOutputGPI
	{
		void GetState(out int pIsStateUp);
		void PulseState(int TimeInterval);
		void SetState(int StateUp);
	}

	public partial interface ISLInputHandleGPI
	{
		void GetInputHandleBounds(out int pMinValue, out int pMaxValue, out int pDefValue);
		void GetInputHandleEventName(out string pEventName);
		void GetInputHandleValue(out int pCurrentValue);
	}

	public partial interface ISLGPIMgr
	{
		void Rescan(int GPITypes_Mask);
		void GetCountOfGPIs(out int pCount);
		void GetGPIInfoByIndex(int Index, out string pGPIName, out CGPITypes pGPIType, out int pIsValid);
		void GetGPIInfoByName(string GPIName, out CGPITypes pGPIType, out int pIsValid);
		void GetGPIIndexByName(string GPIName, out int pIndex);
		/// <summary>Gives the first valid GPI at or after pNextIndex and moves pNextIndex past it; at the end pNextIndex stays.</summary>
		void GetNextValidGPIInfo(ref int pNextIndex, out string pGPIName, out CGPITypes pGPIType);
		void CreateGPIByIndex(int Index, out object ppIUnkGPI);
		void CreateGPIByName(string GPIName, out object ppGPI);
		void CreateGPIPropertyLinkByIndex(int Index, out object ppIUnkPropertyLink);
		void GetPropertyPagesCountByIndex(int Index, out int pCount);
		void GetPropertyPageCLSIDByIndex(int GPIIndex, int PageIndex, out Guid pclsid);
	}

	public partial interface ISLGPIMgr2
	{
		void ShowConfigPagesByIndex2(int Index, ulong hwnd);
		void ShowConfigPagesByName2(string GPIName, ulong hwnd);
	}

	public partial interface ISLGPIMgrAddInfo
	{
		void GetAddInfo(int GPIIndex, CGPIAddInfoType AddInfoIndex, out string pVal);
		void GetAddInfoByName(string GPIName, CGPIAddInfoType AddInfoIndex, out string pVal);
	}

	/// <summary>Coclass interface: <c>new SLGPIMgr()</c> creates a <see cref="SLGPIMgrClass"/>.</summary>
	[ComImport]
	[Guid("5F0C6E7A-3B1D-4C64-9A8B-2E1D0A7C9B11")]
	[CoClass(typeof(SLGPIMgrClass))]
	public partial interface SLGPIMgr : ISLGPIMgr
	{
	}

	public partial class SLGPIMgrClass : SLGPIMgr, ISLGPIMgr2, ISLGPIMgrAddInfo
	{
		const int E_INVALIDARG = unchecked((int)0x80070057);
		const int ERROR_NOT_FOUND = unchecked((int)0x80070490);

		/// <summary>The GPI lines the hardware offers, in index order.</summary>
		protected readonly List<KeyValuePair<string, CGPITypes>> Lines = new List<KeyValuePair<string, CGPITypes>>();

		public SLGPIMgrClass()
		{
			Rescan((1 << (int)CGPITypes.GPIT_TotalTypes) - 1);
		}

		/// <summary>The lines of SLGPI_LINES whose types are in the mask.</summary>
		public virtual void Rescan(int GPITypes_Mask)
		{
			Lines.Clear();
			foreach (string line in (Environment.GetEnvironmentVariable("SLGPI_LINES") ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int colon = line.LastIndexOf(':');
				var type = (CGPITypes)Enum.Parse(typeof(CGPITypes), "GPIT_" + line.Substring(colon + 1).Trim());
				if ((GPITypes_Mask >> (int)type & 1) != 0)
					Lines.Add(new KeyValuePair<string, CGPITypes>(line.Substring(0, colon).Trim(), type));
			}
		}

		public virtual void GetCountOfGPIs(out int pCount)
		{
			pCount = Lines.Count;
		}

		public virtual void GetGPIInfoByIndex(int Index, out string pGPIName, out CGPITypes pGPIType, out int pIsValid)
		{
			var line = Line(Index);
			pGPIName = line.Key;
			pGPIType = line.Value;
			pIsValid = 1;
		}

		public virtual void GetGPIInfoByName(string GPIName, out CGPITypes pGPIType, out int pIsValid)
		{
			GetGPIIndexByName(GPIName, out int index);
			GetGPIInfoByIndex(index, out _, out pGPIType, out pIsValid);
		}

		public virtual void GetGPIIndexByName(string GPIName, out int pIndex)
		{
			pIndex = Lines.FindIndex(l => l.Key == GPIName);
			if (pIndex < 0)
				throw new COMException("GPI not found: " + GPIName, ERROR_NOT_FOUND);
		}

		public virtual void GetNextValidGPIInfo(ref int pNextIndex, out string pGPIName, out CGPITypes pGPIType)
		{
			pGPIName = null;
			pGPIType = CGPITypes.GPIT_TotalTypes;
			if (Math.Max(pNextIndex, 0) < Lines.Count)
			{
				int i = Math.Max(pNextIndex, 0);
				pGPIName = Lines[i].Key;
				pGPIType = Lines[i].Value;
				pNextIndex = i + 1;
			}
		}

		public virtual void CreateGPIByIndex(int Index, out object ppIUnkGPI)
		{
			ppIUnkGPI = new SLGPILine(Line(Index).Key);
		}

		public virtual void CreateGPIByName(string GPIName, out object ppGPI)
		{
			GetGPIIndexByName(GPIName, out int index);
			CreateGPIByIndex(index, out ppGPI);
		}

		public virtual void CreateGPIPropertyLinkByIndex(int Index, out object ppIUnkPropertyLink)
		{
			CreateGPIByIndex(Index, out ppIUnkPropertyLink);
		}

		/// <summary>Property pages come with a line's driver; no line has any here.</summary>
		public virtual void GetPropertyPagesCountByIndex(int Index, out int pCount)
		{
			Line(Index);
			pCount = 0;
		}

		public virtual void GetPropertyPageCLSIDByIndex(int GPIIndex, int PageIndex, out Guid pclsid)
		{
			Line(GPIIndex);
			throw new COMException("No property page " + PageIndex, E_INVALIDARG);
		}

		public virtual void ShowConfigPagesByIndex2(int Index, ulong hwnd)
		{
			GetPropertyPageCLSIDByIndex(Index, 0, out _);
		}

		public virtual void ShowConfigPagesByName2(string GPIName, ulong hwnd)
		{
			GetGPIIndexByName(GPIName, out int index);
			ShowConfigPagesByIndex2(index, hwnd);
		}

		/// <summary>The long description is the line's name; it has no custom values.</summary>
		public virtual void GetAddInfo(int GPIIndex, CGPIAddInfoType AddInfoIndex, out string pVal)
		{
			pVal = AddInfoIndex == CGPIAddInfoType.GPIA_LongDescr ? Line(GPIIndex).Key : "";
		}

		public virtual void GetAddInfoByName(string GPIName, CGPIAddInfoType AddInfoIndex, out string pVal)
		{
			GetGPIIndexByName(GPIName, out int index);
			GetAddInfo(index, AddInfoIndex, out pVal);
		}

		KeyValuePair<string, CGPITypes> Line(int index)
		{
			if (index < 0 || index >= Lines.Count)
				throw new COMException("No GPI " + index, E_INVALIDARG);
			return Lines[index];
		}
	}
}
