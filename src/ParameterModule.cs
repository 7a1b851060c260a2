/*
 * Defines the packed 128-byte machine parameter record, a one-string entry type, and
 * ParameterModule, which pairs one record with a SpTemp table. With Pack = 1 nothing is padded:
 * the first 19 UInt32 fields fill bytes 0 to 75, the remaining fields end at byte 124, and DataCrc
 * takes bytes 124 to 127.
 */
using System;
using System.Runtime.InteropServices;

namespace F12temp
{
    /// <summary>
    /// One entry of the Machine Parameter Table: the name that CheckMachineGrid switches on
    /// </summary>
    public struct tabStruct
    {
        public string strFlag;

        public tabStruct(string flag)
        {
            strFlag = flag;
        }
    }

    /// <summary>
    /// The device's 128-byte machine parameter record; DataCrc seals the first 124 bytes
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MachineParameterStruct
    {
        public UInt32 lSysBuzzerVol;
        public UInt32 lTempValueUnit;
        public UInt32 lCurLangType;
        public UInt32 lCurMonitorPos;
        public UInt32 lOpenDustCheck;
        public UInt32 lOpenPasswordLock;
        public UInt32 lMonitorShutDown;
        public UInt32 lMachineShutDown;
        public UInt32 lKeypadLightShutDown;
        public UInt32 lSysPassWord;
        public UInt32 lAutoHeaterOn;
        public UInt32 lElecCautionCnt;
        public UInt32 lElecWarningCnt;
        public UInt32 lMaintLastClock;
        public UInt32 lMaintFirstClock;
        public UInt32 lLangFlag0;
        public UInt32 lLangFlag1;
        public UInt32 lSoftVerNum;
        public UInt32 lParaVerNum;
        /// <summary>
        /// With Pack = 1 this byte sits at offset 76, and lMaintCount follows it unaligned at
        /// offset 77.
        /// </summary>
        public byte bSerialLockFlag2;
        public UInt32 lMaintCount;
        public UInt32 lMaintFactoryLeave;
        public byte bSm80Flag;
        public byte bZoomMode;
        public byte bTouchSwitch;
        public byte bFocMotAlterFlag;
        /// <summary>
        /// These 35 bytes bring the size before DataCrc to 124 (89 + 35), so changing SizeConst
        /// moves the seal.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 35)]
        public byte[] Reserved;
        public UInt32 DataCrc;
    }

    /// <summary>
    /// The parameters that the program edits
    /// </summary>
    public class ParameterModule
    {
        public MachineParameterStruct MachineParameter;
        /// <summary>
        /// Both dimensions come from frmMainIFS constants, with the column count first and the row
        /// count second.
        /// </summary>
        public UInt32[,] SpTempParameter = new UInt32[frmMainIFS.SP_TEMP_MAX_COL, frmMainIFS.SP_TEMP_MAX_ROW];

        public ParameterModule()
        {
            // A struct's array field starts as null, so Reserved is given its 35 marshalled bytes
            // here.
            MachineParameter.Reserved = new byte[35];
        }
    }
}
