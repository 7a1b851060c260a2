/*
 * Drives frmMainIFS through its controls and, by reflection, through its private fields and
 * methods. The tests check how typed machine parameter rows become a sealed 128-byte record and
 * how SpTemp rows load from a marked file. Alert runs an action while a Forms timer closes any
 * modal dialog that the action opens, and returns that dialog's text. Each test first opens the
 * form, which must load without an alert, and then fills the grid before running the check.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace F12temp.Tests
{
    public class FormTests
    {
        /// <summary>
        /// NonPublic lets the tests reach private designer fields such as dgvMachine, and also the
        /// form's private methods.
        /// </summary>
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        // Valid entries for the 26 named rows of the Machine Parameter Table, in its order
        static readonly string[] Valid = { "On", "F", "Chinese", "Rear", "On", "Off", "10", "20", "30", "1234",
            "On", "100", "200", "2023-5-17", "2020-1-2", "FF", "0", "123", "45", "1", "7", "2022-12-31",
            "Enable", "Off", "On", "Disable" };

        static object Field(object o, string name)
        {
            // An unknown name makes GetField return null, so GetValue then throws
            // NullReferenceException.
            return o.GetType().GetField(name, Any).GetValue(o);
        }

        static object Call(object o, string name, params object[] args)
        {
            // GetMethod matches by name alone and throws AmbiguousMatchException for an overloaded
            // method.
            return o.GetType().GetMethod(name, Any).Invoke(o, args);
        }

        // Runs act, closing the alert that it opens; gives the alert's text, or null when none opened
        static string Alert(Action act)
        {
            string text = null;
            // This Forms timer ticks through this thread's message loop. A modal dialog's own loop
            // keeps pumping while act is blocked inside it, so the tick can still close the
            // dialog.
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
                if (dialog == null) return;
                // The alert must be a modal form listed in OpenForms that carries a private
                // msgbox_text field.
                text = (string)Field(dialog, "msgbox_text");
                dialog.Close();
            };
            timer.Start();
            act();
            timer.Stop();
            return text;
        }

        static frmMainIFS Open()
        {
            frmMainIFS form = new frmMainIFS();
            // Showing the form raises Load, which must finish without an alert.
            Assert.Null(Alert(() => form.Show()));
            return form;
        }

        // Types the valid entries, Reserved rows 1 to 18, then the given name/value pairs
        static DataGridView Typed(frmMainIFS form, params string[] nameValue)
        {
            DataGridView grid = (DataGridView)Field(form, "dgvMachine");
            // Rows past the 26 named ones get 1, 2 and so on, so the last row, i = 43, gets 18.
            for (int i = 0; i < grid.Rows.Count; i++)
                grid.Rows[i].Cells[0].Value = i < Valid.Length ? Valid[i] : (i - Valid.Length + 1).ToString();
            for (int k = 0; k < nameValue.Length; k += 2)
                grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.HeaderCell.Value == nameValue[k]).Cells[0].Value = nameValue[k + 1];
            return grid;
        }

        [Fact]
        public void CheckStoresAndSealsTheTypedTable()
        {
            using (frmMainIFS form = Open())
            {
                DataGridView grid = Typed(form);
                // The grid has the 26 named rows plus Reserved[0] to Reserved[17], which cover
                // only the first 18 of the 35 reserved bytes.
                Assert.Equal(44, grid.Rows.Count);
                Assert.Equal("Reserved[17]", grid.Rows[43].HeaderCell.Value);
                Assert.Null(Alert(() => ((Button)Field(form, "btnCheck")).PerformClick()));

                MachineParameterStruct rec = ((ParameterModule)Field(form, "pmSave")).MachineParameter;
                // On gives buzzer 5, while F, Chinese and Rear each give 1. The entries 123 and FF
                // are read as the hex values 0x123 and 0xFF.
                Assert.Equal(new uint[] { 5, 1, 1, 1, 0x7E758800, 0x123, 0xFF },
                    new[] { rec.lSysBuzzerVol, rec.lTempValueUnit, rec.lCurLangType, rec.lCurMonitorPos, rec.lMaintLastClock, rec.lSoftVerNum, rec.lLangFlag0 });
                Assert.Equal(new byte[] { 0xA5, 0xFF }, new[] { rec.bSm80Flag, rec.bFocMotAlterFlag });
                Assert.Equal(Enumerable.Range(1, 18).Select(n => (byte)n), rec.Reserved.Take(18));

                byte[] bytes = (byte[])Call(form, "StructToBytes", rec);
                Assert.Equal(128, bytes.Length);
                // The seal fills bytes 124 to 127 and equals crc32c over the 124 bytes before it.
                Assert.Equal(rec.DataCrc, BitConverter.ToUInt32(bytes, 124));
                Assert.Equal(rec.DataCrc, (uint)Call(form, "crc32c", bytes, 124));
            }
        }

        [Fact]
        public void WrongEntryAlertsAndUnmatchedTextKeepsTheField()
        {
            using (frmMainIFS form = Open())
            {
                ParameterModule pm = (ParameterModule)Field(form, "pmSave");
                DataGridView grid = Typed(form, "Monitor Shutdown", "abc");
                object ret = null;
                // Non-numeric Monitor Shutdown text is expected to raise the alert and make the
                // check return -1.
                Assert.Equal("Input wrong, click to show the input range", Alert(() => ret = Call(form, "CheckMachineGrid", grid, pm)));
                Assert.Equal(-1, ret);
                Assert.Equal(1u, pm.MachineParameter.lCurLangType);
                // DataCrc is still 0, so a failed check leaves the record unsealed.
                Assert.Equal(0u, pm.MachineParameter.DataCrc);

                Typed(form, "Language", "Klingon");
                // Language text that matches nothing raises no alert, returns 0 and leaves
                // lCurLangType at 1.
                Assert.Null(Alert(() => ret = Call(form, "CheckMachineGrid", grid, pm)));
                Assert.Equal(0, ret);
                Assert.Equal(1u, pm.MachineParameter.lCurLangType);
            }
        }

        [Fact]
        public void DatesKeepTheLowBitsAndVersionsFlagsAndSealFollowTheirRules()
        {
            using (frmMainIFS form = Open())
            {
                ParameterModule pm = (ParameterModule)Field(form, "pmSave");
                // With every bit preset, the expected value shows which bits the date entry leaves
                // in place.
                pm.MachineParameter.lMaintFirstClock = 0xFFFFFFFF;
                DataGridView grid = Typed(form, "First Maintenance", "2023-16-17", "Lang Flag 1", "1f", "Parameter Version", "4096");
                Assert.Equal(0, Call(form, "CheckMachineGrid", grid, pm));
                Assert.Equal(0x7E708FFFu, pm.MachineParameter.lMaintFirstClock);
                Assert.Equal(0x1Fu, pm.MachineParameter.lLangFlag1);
                // 4096 gives 0x4096 and 1f gives 0x1F, so these rows read their text as
                // hexadecimal, lower case included.
                Assert.Equal(0x4096u, pm.MachineParameter.lParaVerNum);
                // 0xE3069283 is the standard CRC-32C check value of 123456789, and the length 9
                // leaves xyz out.
                Assert.Equal(0xE3069283u, (uint)Call(form, "crc32c", System.Text.Encoding.ASCII.GetBytes("123456789xyz"), 9));
            }
        }

        [Fact]
        public void LoadNamesSpTempRowsFromTheLanguageFileAndShowsTheValues()
        {
            // The value is set before Show because the grid fills on Load. The first index is the
            // column, as Rows[1].Cells[2] below shows.
            frmMainIFS form = new frmMainIFS();
            ((ParameterModule)Field(form, "pmSave")).SpTempParameter[2, 1] = 7;
            Assert.Null(Alert(() => form.Show()));
            using (form)
            {
                DataGridView grid = (DataGridView)Field(form, "dgvSpTemp");
                Assert.Equal(new[] { "SpTemp 1", "SpTemp 2", "SpTemp 3", "SpTemp 4" }, grid.Rows.Cast<DataGridViewRow>().Select(r => r.HeaderCell.Value));
                Assert.Equal(4, grid.Columns.Count);
                Assert.Equal(7u, grid.Rows[1].Cells[2].Value);
                Assert.Equal(0u, grid.Rows[2].Cells[1].Value);
            }
        }

        [Fact]
        public void OnlyLinesBetweenTheMarkersBecomeRowsAndAMissingFileAlerts()
        {
            using (frmMainIFS form = Open())
            {
                DataGridView grid = (DataGridView)Field(form, "dgvSpTemp");
                ParameterModule pm = (ParameterModule)Field(form, "pmSave");
                string file = Path.GetTempFileName();
                File.WriteAllLines(file, new[] { "before", "[SpTemp_Menu]", "A", "", "B", "[SpTemp_Menu_End]", "after" });
                // Only lines strictly between the two markers become rows, and the empty line
                // still makes a row.
                Assert.Equal(0, Call(form, "LoadSpTempGrid", grid, pm, file, false));
                Assert.Equal(new[] { "A", "", "B" }, grid.Rows.Cast<DataGridViewRow>().Select(r => r.HeaderCell.Value));

                object ret = null;
                Assert.Equal("Open file error", Alert(() => ret = Call(form, "LoadSpTempGrid", grid, pm, file + ".missing", true)));
                Assert.Equal(-1, ret);
                // A missing file also leaves the grid with no rows.
                Assert.Equal(0, grid.Rows.Count);
                File.Delete(file);
            }
        }
    }
}
