/*
 * A Windows Forms editor for device parameters held in one ParameterModule, pmSave. On load it
 * adds one row to dgvMachine for each Machine_Table entry, builds the Sp/Temp grid's row headers
 * from a section of Language/English.txt, and fills that grid from pmSave.SpTempParameter. The
 * Check button parses the first cell of each machine row into pmSave.MachineParameter, converting
 * text choices, decimal and hex numbers, and year-month-day dates into the stored encodings. It
 * then marshals the structure to bytes and stores a CRC-32C over its first 124 bytes in DataCrc.
 * Row i of dgvMachine must stay paired with Machine_Table[i], because the check step selects each
 * row's conversion by index.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using Excel = NPOI.SS.UserModel;
using System.Net.Sockets;
using System.Management;
using NPOI.HSSF.UserModel;
using NPOI.XSSF.UserModel;
using System.IO.Hashing;
using System.Runtime.InteropServices;

namespace F12temp
{    
    public partial class frmMainIFS : Form
    {         
        /// <summary>
        /// Number of Sp/Temp grid columns that FillSpTempGrid fills, from 0 to 3, so the grid needs
        /// at least four columns.
        /// </summary>
        public const int SP_TEMP_MAX_COL = 4;
        public const int SP_TEMP_MAX_ROW = 4;

        /// <summary>
        /// Shared by both grids: CheckMachineGrid writes its MachineParameter, and the load handler
        /// passes it to LoadSpTempGrid so that its SpTempParameter fills the Sp/Temp grid.
        /// </summary>
        private ParameterModule pmSave = new ParameterModule();

        /// <summary>
        /// Text-to-value tables: the index of the matching string is the number stored, so "Off"
        /// gives 0 and "On" gives 1, and "C"/"F" likewise give 0/1.
        /// </summary>
        private string[] str_OnOff = { "Off", "On" };
        private string[] str_TU = { "C", "F" };
        private string[] str_Language = { "English", "Chinese" };
        private string[] str_MP = { "Front", "Rear" };
        /// <summary>
        /// For Sm80 and FocMot the index only picks a marker byte: index 0 ("Enable") maps to a
        /// fixed code and index 1 to 0xFF.
        /// </summary>
        private string[] str_Sm80 = { "Enable", "Disable" };
        private string[] str_FocMotAlter = { "Enable", "Disable" };

        // The rows of the Machine Parameter Table, in the order of the switch in CheckMachineGrid
        private tabStruct[] Machine_Table =
        {
            new tabStruct("Buzzer Value"),
            new tabStruct("Temperature Unit"),
            new tabStruct("Language"),
            new tabStruct("Monitor Position"),
            new tabStruct("Dust Check"),
            new tabStruct("Password Lock"),
            new tabStruct("Monitor Shutdown"),
            new tabStruct("Machine Shutdown"),
            new tabStruct("Kpad Light Shutdown"),
            new tabStruct("Password"),
            new tabStruct("Auto Heater"),
            new tabStruct("Electrode Caution"),
            new tabStruct("Electrode Warning"),
            new tabStruct("Last Maintenance"),
            new tabStruct("First Maintenance"),
            new tabStruct("Lang Flag 0"),
            new tabStruct("Lang Flag 1"),
            new tabStruct("Software Version"),
            new tabStruct("Parameter Version"),
            new tabStruct("SerialLockFlag2"),
            new tabStruct("Maintain Count"),
            new tabStruct("MaintFactoryLeave"),
            new tabStruct("Sm80 Flag"),
            new tabStruct("Zoom Mode"),
            new tabStruct("Touch Switch"),
            new tabStruct("FocMot Alter Flag"),
            new tabStruct("Reserved[0]"),
            new tabStruct("Reserved[1]"),
            new tabStruct("Reserved[2]"),
            new tabStruct("Reserved[3]"),
            new tabStruct("Reserved[4]"),
            new tabStruct("Reserved[5]"),
            new tabStruct("Reserved[6]"),
            new tabStruct("Reserved[7]"),
            new tabStruct("Reserved[8]"),
            new tabStruct("Reserved[9]"),
            new tabStruct("Reserved[10]"),
            new tabStruct("Reserved[11]"),
            new tabStruct("Reserved[12]"),
            new tabStruct("Reserved[13]"),
            new tabStruct("Reserved[14]"),
            new tabStruct("Reserved[15]"),
            new tabStruct("Reserved[16]"),
            new tabStruct("Reserved[17]")
        };

        public frmMainIFS()
        {
            InitializeComponent();
        }

        private void frmMainIFS_Load(object sender, EventArgs e)
        {
            // Adds exactly Machine_Table.Length rows and labels row i with entry i, which is the
            // pairing CheckMachineGrid relies on.
            for (int i = 0; i < Machine_Table.Length; i++)
            {
                dgvMachine.Rows.Add();
                dgvMachine.Rows[i].HeaderCell.Value = Machine_Table[i].strFlag;
            }
            // The program's own folder; under a test host, Application.StartupPath is the host's
            this.LoadSpTempGrid(dgvSpTemp, pmSave, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Language", "English.txt"), true);
        }

        private void btnCheck_Click(object sender, EventArgs e)
        {
            // The return code is not used here; results show only in pmSave and in any message box
            // that pops up.
            this.CheckMachineGrid(dgvMachine, pmSave);
        }

        /// <summary>
        /// Check the entries in Machine Parameter Table. If anything is wrong, a alert window will pop up to notify user
        /// </summary>
        private int CheckMachineGrid(DataGridView Grid, ParameterModule p)
        {           
            string strTemp;
            UInt32 hexTemp, year, month, day, uTemp;
            string[] strTempArray;
            int i;

            try
            {
                // Walks every grid row and treats Machine_Table[i] as that row's label, so the
                // grid must have no more rows than the table has entries.
                for (i = 0; i < Grid.Rows.Count; i++)
                {           
                    // An empty cell has a null Value, so ToString throws and the catch below
                    // reports bad input for the whole check.
                    strTemp = Grid.Rows[i].Cells[0].Value.ToString();
                    // A row whose label matches no case leaves pmSave untouched.
                    switch (Machine_Table[i].strFlag)
                    {
                        case "Buzzer Value":
                            // Only the exact text "Off" stores 0; any other text, including
                            // misspellings, stores 5.
                            pmSave.MachineParameter.lSysBuzzerVol = (strTemp == str_OnOff[0]) ? (UInt32)0 : (UInt32)5;
                            break;
                        case "Temperature Unit":
                            // Linear lookup of the cell text. If nothing matches, the loop ends
                            // without assigning and the field keeps its previous value, with no
                            // error. The other list-based rows behave the same way.
                            for (uTemp = 0; uTemp < str_TU.Length; uTemp++)
                            {
                                if (strTemp == str_TU[uTemp])
                                {
                                    pmSave.MachineParameter.lTempValueUnit = uTemp;
                                    break;
                                }
                            }
                            break;
                        case "Language":
                            for (uTemp = 0; uTemp < str_Language.Length; uTemp++)
                            {
                                if (strTemp == str_Language[uTemp])
                                {
                                    pmSave.MachineParameter.lCurLangType = uTemp;
                                    break;
                                }
                            }
                            break;
                        case "Monitor Position":
                            for (uTemp = 0; uTemp < str_MP.Length; uTemp++)
                            {
                                if (strTemp == str_MP[uTemp])
                                {
                                    pmSave.MachineParameter.lCurMonitorPos = uTemp;
                                    break;
                                }
                            }
                            break;
                        case "Dust Check":
                            for (uTemp = 0; uTemp < str_OnOff.Length; uTemp++)
                            {
                                if (strTemp == str_OnOff[uTemp])
                                {
                                    pmSave.MachineParameter.lOpenDustCheck = uTemp;
                                    break;
                                }
                            }
                            break;

                        case "Password Lock":
                            for (uTemp = 0; uTemp < str_OnOff.Length; uTemp++)
                            {
                                if (strTemp == str_OnOff[uTemp])
                                {
                                    pmSave.MachineParameter.lOpenPasswordLock = uTemp;                                    
                                    break;
                                }
                            }
                            break;                            

                        // Decimal text only; a negative, non-numeric or over-4294967295 value
                        // throws, which is caught below.
                        case "Monitor Shutdown":
                            pmSave.MachineParameter.lMonitorShutDown = Convert.ToUInt32(strTemp);
                            break;

                        case "Machine Shutdown":
                            pmSave.MachineParameter.lMachineShutDown = Convert.ToUInt32(strTemp);
                            break;

                        case "Kpad Light Shutdown":
                            pmSave.MachineParameter.lKeypadLightShutDown = Convert.ToUInt32(strTemp);
                            break;

                        case "Password":
                            pmSave.MachineParameter.lSysPassWord = Convert.ToUInt32(strTemp);                            
                            break;                           
                            
                        case "Auto Heater":
                            for (uTemp = 0; uTemp < str_OnOff.Length; uTemp++)
                            {
                                if (strTemp == str_OnOff[uTemp])
                                {
                                    pmSave.MachineParameter.lAutoHeaterOn = uTemp;                                   
                                    break;
                                }
                            }
                            break;

                        case "Electrode Caution":
                            pmSave.MachineParameter.lElecCautionCnt = Convert.ToUInt32(strTemp);
                            break;

                        case "Electrode Warning":
                            pmSave.MachineParameter.lElecWarningCnt = Convert.ToUInt32(strTemp);
                            break;

                        case "Last Maintenance":                           
                            // Expects year-month-day separated by '-'. Fewer than three parts
                            // throws an index error, and extra parts are ignored.
                            strTempArray = strTemp.Split('-');
                            year = Convert.ToUInt32(strTempArray[0]);
                            month = Convert.ToUInt32(strTempArray[1]);
                            day = Convert.ToUInt32(strTempArray[2]);
                            hexTemp = pmSave.MachineParameter.lMaintLastClock;
                            // Keeps only the low 11 bits of the stored word, so whatever they hold
                            // survives and only the date bits are replaced.
                            hexTemp &= 0x7FF;                            
                            // Packs the year into bits 20-31, the month into bits 16-19 and the
                            // day into bits 11-15. For "1-2-3": 0x100000 | 0x20000 | 0x1800 =
                            // 0x121800, ORed onto the kept low bits. Out-of-range parts are masked
                            // rather than rejected: month 16 becomes 0, and the year is kept
                            // modulo 4096.
                            hexTemp |= ((year << 20) & 0xFFF00000) | ((month << 16) & 0xF0000) | ((day << 11) & 0xF800);
                            pmSave.MachineParameter.lMaintLastClock = hexTemp;
                            break;

                        case "First Maintenance":
                            strTempArray = strTemp.Split('-');
                            year = Convert.ToUInt32(strTempArray[0]);
                            month = Convert.ToUInt32(strTempArray[1]);
                            day = Convert.ToUInt32(strTempArray[2]);
                            hexTemp = pmSave.MachineParameter.lMaintFirstClock;
                            hexTemp &= 0x7FF;
                            hexTemp |= ((year << 20) & 0xFFF00000) | ((month << 16) & 0xF0000) | ((day << 11) & 0xF800);
                            pmSave.MachineParameter.lMaintFirstClock = hexTemp;

                            break;
                        case "Lang Flag 0":
                            // Parsed as base-16 text, so "FF" stores 255.
                            pmSave.MachineParameter.lLangFlag0 = Convert.ToUInt32(strTemp, 16);                            
                            break;

                        case "Lang Flag 1":
                            pmSave.MachineParameter.lLangFlag1 =Convert.ToUInt32(strTemp, 16);
                            break;                            

                        case "Software Version":
                            // The cell holds the decimal number, which IntToBcd stores as BCD
                            // nibbles, so "205" is stored as 0x205.
                            pmSave.MachineParameter.lSoftVerNum = IntToBcd(Convert.ToUInt32(strTemp));//由hex变为Bcd
                            break;

                        case "Parameter Version":
                            pmSave.MachineParameter.lParaVerNum = IntToBcd(Convert.ToUInt32(strTemp));//由hex变为Bcd
                            break;

                        case "SerialLockFlag2":
                            // Convert.ToByte throws on anything outside 0-255, which aborts the
                            // check through the catch below. The Reserved rows behave the same
                            // way.
                            pmSave.MachineParameter.bSerialLockFlag2 = Convert.ToByte(strTemp);
                            break;

                        case "Maintain Count":
                            pmSave.MachineParameter.lMaintCount = Convert.ToUInt32(strTemp);
                            break;

                        case "MaintFactoryLeave":
                            strTempArray = strTemp.Split('-');
                            year = Convert.ToUInt32(strTempArray[0]);
                            month = Convert.ToUInt32(strTempArray[1]);
                            day = Convert.ToUInt32(strTempArray[2]);

                            hexTemp = pmSave.MachineParameter.lMaintFactoryLeave;
                            hexTemp &= 0x7FF;                            
                            hexTemp |= ((year << 20) & 0xFFF00000) | ((month << 16) & 0xF0000) | ((day << 11) & 0xF800);
                            pmSave.MachineParameter.lMaintFactoryLeave = hexTemp;

                            break;
                        case "Sm80 Flag":
                            for (uTemp = 0; uTemp < str_Sm80.Length; uTemp++)
                            {
                                if (strTemp == str_Sm80[uTemp])
                                {
                                    // "Enable" stores 0xA5 and "Disable" stores 0xFF. Unmatched
                                    // text leaves the byte unchanged.
                                    pmSave.MachineParameter.bSm80Flag = (uTemp==0) ?(byte)0xA5:(byte)0xFF;
                                    break;
                                }
                            }
                            break;
                            
                        case "Zoom Mode":
                            for (uTemp = 0; uTemp < str_OnOff.Length; uTemp++)
                            {
                                if (strTemp == str_OnOff[uTemp])
                                {
                                    pmSave.MachineParameter.bZoomMode = (byte)uTemp; 
                                    break;
                                }
                            }
                            break;                           
                            
                        case "Touch Switch":
                            for (uTemp = 0; uTemp < str_OnOff.Length; uTemp++)
                            {
                                if (strTemp == str_OnOff[uTemp])
                                {
                                    pmSave.MachineParameter.bTouchSwitch = (byte)uTemp; 
                                    break;
                                }
                            }
                            break;
                            
                        case "FocMot Alter Flag":
                            for (uTemp = 0; uTemp < str_FocMotAlter.Length; uTemp++)
                            {
                                if (strTemp == str_FocMotAlter[uTemp])
                                {
                                    // Same scheme as Sm80, but the enable marker is 0x5A.
                                    pmSave.MachineParameter.bFocMotAlterFlag = (uTemp == 0) ? (byte)0x5A : (byte)0xFF;                                    
                                    break;
                                }
                            }
                            break;
                            

                        case "Reserved[0]":
                            // Each Reserved row writes the array slot with the same index as in
                            // its label.
                            pmSave.MachineParameter.Reserved[0] = Convert.ToByte(strTemp);
                            break;

                        case "Reserved[1]":
                            pmSave.MachineParameter.Reserved[1] = Convert.ToByte(strTemp);
                            break;

                        case "Reserved[2]":
                            pmSave.MachineParameter.Reserved[2] = Convert.ToByte(strTemp);
                            break;

                        case "Reserved[3]":
                            pmSave.MachineParameter.Reserved[3] = Convert.ToByte(strTemp);
                            break;

                        case "Reserved[4]":
                            pmSave.MachineParameter.Reserved[4] = Convert.ToByte(strTemp);
                            break;

                        case "Reserved[5]":
                            pmSave.MachineParameter.Reserved[5] = Convert.ToByte(strTemp);
                            break;

                        case "Reserved[6]":
                            pmSave.MachineParameter.Reserved[6] = Convert.ToByte(strTemp);
                            break;

                        case "Reserved[7]":
                            pmSave.MachineParameter.Reserved[7] = Convert.ToByte(strTemp);
                            break;

                        case "Reserved[8]":
                            pmSave.MachineParameter.Reserved[8] = Convert.ToByte(strTemp);
                            break;

                        case "Reserved[9]":
                            pmSave.MachineParameter.Reserved[9] = Convert.ToByte(strTemp);
                            break;

                        case "Reserved[10]":
                            pmSave.MachineParameter.Reserved[10] = Convert.ToByte(strTemp);
                            break;

                        case "Reserved[11]":
                            pmSave.MachineParameter.Reserved[11] = Convert.ToByte(strTemp);
                            break;

                        case "Reserved[12]":
                            pmSave.MachineParameter.Reserved[12] = Convert.ToByte(strTemp);
                            break;

                        case "Reserved[13]":
                            pmSave.MachineParameter.Reserved[13] = Convert.ToByte(strTemp);
                            break;

                        case "Reserved[14]":
                            pmSave.MachineParameter.Reserved[14] = Convert.ToByte(strTemp);
                            break;

                        case "Reserved[15]":
                            pmSave.MachineParameter.Reserved[15] = Convert.ToByte(strTemp);
                            break;

                        case "Reserved[16]":
                            pmSave.MachineParameter.Reserved[16] = Convert.ToByte(strTemp);
                            break;

                        case "Reserved[17]":
                            pmSave.MachineParameter.Reserved[17] = Convert.ToByte(strTemp);
                            break; 
                    }
                }
            }
            catch
            {
                // The first failing row stops the loop, but the rows before it have already been
                // written into pmSave. DataCrc is not recomputed on this path.
                this.ShowMsg("Input wrong, click to show the input range");
                return -1;
            }


            try
            {
                // Runs only after every row has converted. StructToBytes must yield at least 124
                // bytes, or the span in crc32c throws and the message below is shown.
                pmSave.MachineParameter.DataCrc = crc32c(this.StructToBytes(pmSave.MachineParameter), 124); //Bios计算crc处理数据是124

            }
            catch
            {
                // Any failure while marshalling or hashing ends up here, and DataCrc keeps its old
                // value.
                this.ShowMsg("Data validation error");
                return -1;
            }
           
                       
            // 0 means every row converted and DataCrc was updated; -1 on either failure path.
            return 0;
        }                
       
        /// <summary>
        /// Load Sp/Temp Grid
        /// </summary>
        private int LoadSpTempGrid(DataGridView Grid, ParameterModule p,string langFile, bool bLoadData)
        {
            // The rows are cleared before the file is opened, so if opening fails the grid is left
            // empty and FillSpTempGrid is never called.
            Grid.Rows.Clear();

            FileStream langStream = null;
            StreamReader reader = null;
            try
            {
                langStream = new FileStream(langFile, FileMode.Open, FileAccess.Read);

                // UTF-8 is requested explicitly, so non-ASCII menu text reads correctly.
                reader = new StreamReader(langStream, Encoding.GetEncoding("utf-8"));

                string textLine = reader.ReadLine();
                int nodeStart = 0;
                int rowIndex = 0;
                while (textLine != null)
                {
                    // Reading stops at the end marker. Without the marker it runs to the end of
                    // the file.
                    if (textLine == "[SpTemp_Menu_End]") break;
                    // The check comes before the start-marker test, so the "[SpTemp_Menu]" line
                    // itself never becomes a row. For lines "a", "[SpTemp_Menu]", "x", "y",
                    // "[SpTemp_Menu_End]" the grid gets rows "x" and "y".
                    if (nodeStart == 1)
                    {
                        Grid.Rows.Add();
                        Grid.Rows[rowIndex].HeaderCell.Value = textLine;
                        rowIndex++;
                    }
                    // Lines before this marker are skipped. If the marker is missing, no rows are
                    // added.
                    if (textLine == "[SpTemp_Menu]")
                    {
                        nodeStart = 1;
                    }
                    textLine = reader.ReadLine();
                }
            }
            catch
            {
                // Covers missing files and read errors. The -1 is ignored by the load handler.
                this.ShowMsg("Open file error");
                return -1;
            }
            finally
            {
                // Runs on both the success and error paths. The reader is closed first, and the
                // stream close then applies to the already-closed stream.
                if (reader != null) reader.Close();
                if (langStream != null) langStream.Close();
            }

            // Passing false builds only the row headers and leaves the cells empty.
            if (bLoadData)
            {
                this.FillSpTempGrid(Grid, p);
            }

            return 0;

        }

        /// <summary>
        /// Fill Sp/Temp Grid
        /// </summary>
        private void FillSpTempGrid(DataGridView Grid, ParameterModule p)
        {
            // Fills column by column. The row count comes from the language file rather than from
            // the data array.
            for (int iCol = 0; iCol < SP_TEMP_MAX_COL; iCol++)
            {
                this.FillSpTempCol(Grid, p, iCol);
            }
        }       

        /// <summary>
        /// Fill one column of the Sp/Temp Grid
        /// </summary>
        private void FillSpTempCol(DataGridView Grid, ParameterModule p, int iCol)
        {
            // Assumes SpTempParameter's second dimension is at least the number of menu lines read
            // from the file; a larger row count throws an index error here, which nothing in this
            // path catches.
            for (int iRow = 0; iRow < Grid.Rows.Count; iRow++)
            {
                // The array is indexed [column, row], the transpose of the grid's row-then-cell
                // order.
                Grid.Rows[iRow].Cells[iCol].Value = p.SpTempParameter[iCol, iRow];
            }
        }

        private void ShowMsg(string strMsg)
        {
            // Modal: execution waits until the user closes the box, so the error return happens
            // only afterwards.
            MessageBox.Show(strMsg);
        }

        private byte[] StructToBytes(object structObj)
        {
            // Marshal.SizeOf gives the unmanaged layout size, which can differ from the managed
            // size. The CRC length of 124 is counted in these bytes.
            int size = Marshal.SizeOf(structObj);
            byte[] bytes = new byte[size];
            IntPtr structPtr = Marshal.AllocHGlobal(size);
            // false because the block was just allocated and holds no prior structure to free.
            Marshal.StructureToPtr(structObj, structPtr, false);
            Marshal.Copy(structPtr, bytes, 0, size);
            // The bytes have already been copied into the managed array, so the unmanaged block
            // can be released before returning.
            Marshal.FreeHGlobal(structPtr);
            return bytes;
        }

        private UInt32 crc32c(byte[] buf, int len)
        {
            // Hashes with the CRC-32C (Castagnoli) parameter set, not the common CRC-32
            // polynomial.
            Crc32 crc = new Crc32(Crc32ParameterSet.Crc32C);
            // Only the first len bytes are hashed; a len larger than buf throws
            // ArgumentOutOfRangeException.
            crc.Append(new ReadOnlySpan<byte>(buf, 0, len));
            return crc.GetCurrentHashAsUInt32();
        }

        /// <summary>
        /// The decimal digits as BCD nibbles: 123 gives 0x123
        /// </summary>
        private UInt32 IntToBcd(UInt32 value)
        {
            UInt32 bcd = 0;
            // Emits one decimal digit per pass, lowest first, each placed four bits higher than
            // the last. Input 0 skips the loop and returns 0. Up to eight digits fit in 32 bits.
            for (int shift = 0; value > 0; shift += 4)
            {
                // For 4057: 7 goes to bits 0-3, 5 to bits 4-7, 0 to bits 8-11 and 4 to bits 12-15,
                // giving 0x4057.
                bcd |= (value % 10) << shift;
                value /= 10;
            }
            return bcd;
        }
    }
}
