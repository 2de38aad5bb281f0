/*
 * Drives Form1 through its buttons in xUnit tests and checks its controls and the rows of its
 * entry list. Each test gets its own folder holding an empty board0.can, and CPM100_BUS points at
 * that folder before Form1 is built, so board 0 can start and board 1 can't. Hear appends frames
 * to the file and Poll pumps messages until the form's timer has read them. The card library keeps
 * started boards in a static table, so a board left started would make the next test's Initial
 * click fail. Close_ShutsTheMasterDown checks that closing the form frees board 0.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Listen_Mode.Tests
{
    /// <summary>
    /// These drive Form1 as Program.Main makes it, against the card's stand-in with its bus in a
    /// temporary folder that holds board 0 only.
    /// </summary>
    public class Form1Tests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for every test, so each test gets a new random folder and
        /// frames heard in one test never reach another.
        /// </summary>
        private string bus = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private Form1 form;

        public Form1Tests()
        {
            Directory.CreateDirectory(bus);
            // An empty file counts as an installed board that has heard nothing, so every COB-ID
            // reads as no data until Hear appends frames.
            File.WriteAllText(Path.Combine(bus, "board0.can"), "");
            Environment.SetEnvironmentVariable("CPM100_BUS", bus);
            form = new Form1();
            form.Show();
        }

        public void Dispose()
        {
            form.Close();
            Directory.Delete(bus, true);
        }

        // This puts frames on board 0's bus, as the card would hear them.
        private void Hear(params string[] frames)
        {
            // The card rereads the whole file and keeps the last matching line, so a later frame
            // on the same ID replaces an earlier one: 705#05 and then 705#7F reads as 7F.
            File.AppendAllLines(Path.Combine(bus, "board0.can"), frames);
        }

        private string Eds(string text)
        {
            string file = Path.Combine(bus, "node.eds");
            File.WriteAllText(file, text);
            return file;
        }

        /// <summary>
        /// This clicks a button while a timer answers what it opens: a file dialog with the file, or
        /// Cancel when it is null, and a message box with OK. It returns the message, or null.
        /// </summary>
        private string Click(Button button, string file = null)
        {
            string message = null;
            // This is a Windows Forms timer, so its ticks run inside the message loop of the modal
            // dialog that PerformClick opens, and they can answer that dialog.
            Timer timer = new Timer();
            timer.Interval = 100;
            timer.Tick += delegate
            {
                // ToArray takes a copy because closing a form changes Application.OpenForms during
                // the loop.
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f != form).ToArray())
                {
                    // Only the message box form has a private msgbox_text field, which tells it
                    // apart from a file dialog.
                    FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    if (text != null)
                    {
                        message = (string)text.GetValue(f);
                        f.Close();
                    }
                    else if (file == null)
                        f.DialogResult = DialogResult.Cancel;
                    else
                    {
                        // Mono's file dialog takes a full path in its file name box.
                        f.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
                        f.Controls.OfType<Button>().First(b => b.Text == "Open").PerformClick();
                        // Clearing file means the path is typed only once, and a file dialog still
                        // open at a later tick is cancelled.
                        file = null;
                    }
                }
            };
            timer.Start();
            button.PerformClick();
            // PerformClick returns only after every dialog it opened has closed, so the timer is
            // no longer needed.
            timer.Dispose();
            return message;
        }

        // This waits out one poll of the 500 ms timer.
        private void Poll()
        {
            // Waiting 700 ms covers at least one 500 ms tick, and DoEvents lets the tick run on
            // this thread.
            DateTime end = DateTime.Now.AddMilliseconds(700);
            while (DateTime.Now < end)
                Application.DoEvents();
        }

        private string[] Rows()
        {
            return form.List_EntryData.Items.Cast<string>().ToArray();
        }

        private void AddNode(int node)
        {
            // Index 0 is node 1, so node 5 is index 4.
            form.Combo_Node.SelectedIndex = node - 1;
            Assert.True(form.Btn_AddNode.Visible);
            // A null result means no message box appeared, so the node was added without an error.
            Assert.Null(Click(form.Btn_AddNode));
        }

        [Fact]
        public void Start_OpensForm1WithBoard0AndBaud10Chosen()
        {
            // The form made by the constructor is closed so that the Form1 made by Main is the
            // only one open.
            form.Close();
            Timer timer = new Timer();
            // The first tick comes once Application.Run is pumping messages. Closing the form
            // there ends Run, and with it Main.
            timer.Tick += delegate
            {
                timer.Stop();
                form = Application.OpenForms.OfType<Form1>().Single();
                form.Close();
            };
            timer.Start();
            typeof(Form1).Assembly.EntryPoint.Invoke(null, null);

            Assert.Equal("0", form.Combo_Board.Text);
            Assert.Equal("    10 kbps", form.Combo_Baud.Text);
            Assert.Equal(0, form.Combo_Node.SelectedIndex);
            Assert.False(form.Combo_Node.Enabled);
            Assert.True(form.Btn_Initial.Enabled);
            Assert.False(form.Btn_AddNode.Enabled || form.Btn_LoadEDS.Enabled || form.Btn_Remove.Enabled);
            Assert.Empty(Rows());
        }

        [Fact]
        public void InitialMaster_StartsTheBoardAndPolls()
        {
            Assert.Null(Click(form.Btn_Initial));

            Assert.False(form.Combo_Board.Enabled || form.Combo_Baud.Enabled);
            Assert.True(form.Combo_Node.Enabled);
            Assert.False(form.Btn_Initial.Visible);
            Assert.True(form.Btn_Shutdown.Enabled && form.Btn_AddNode.Visible && form.Btn_LoadEDS.Visible);
            Assert.True(form.Timer1.Enabled);
        }

        [Fact]
        public void InitialMaster_OnABoardWithNoCard_ShowsTheError()
        {
            // Index 1 is board 1, which has no bus file, so the card returns error code 1.
            form.Combo_Board.SelectedIndex = 1;

            Assert.Equal("Initial Error, = 1", Click(form.Btn_Initial));
            Assert.True(form.Combo_Board.Enabled && form.Btn_Initial.Visible);
            Assert.False(form.Timer1.Enabled);
        }

        [Fact]
        public void AddNode_RegistersTheDefaultPdoSet()
        {
            Click(form.Btn_Initial);
            AddNode(5);

            Assert.False(form.Btn_AddNode.Visible || form.Btn_LoadEDS.Visible);
            Assert.True(form.Btn_Remove.Enabled);
            Poll();
            // For node 5 the rows are EMCY 0x80+5=85, RxPDO 0x205 to 0x505 and TxPDO 0x185 to
            // 0x485. The Substring cuts off each row's data after " :".
            Assert.Equal(new[] { "EMCY 85", "RxPDO 205", "RxPDO 305", "RxPDO 405", "RxPDO 505",
                "TxPDO 185", "TxPDO 285", "TxPDO 385", "TxPDO 485" }, Rows().Select(r => r.Substring(0, r.IndexOf(" :"))));
        }

        [Fact]
        public void LoadEds_RegistersTheNodeFromTheFile()
        {
            Click(form.Btn_Initial);
            form.Combo_Node.SelectedIndex = 4;
            // For node 5: 1400sub1 gives RxPDO 205. 1600sub1 is skipped because the scan jumps
            // from 1600h to 1800h. 1800sub1 gives 5+384=389, which is 0x185. 1801sub1 has bit 31
            // set, so it is dropped. 1014 gives 5+0x80, which is 0x85.
            string eds = Eds("[DeviceInfo]\nProductName=Test\n[1014]\nDefaultValue=$NODEID+0x80\n" +
                "[1400sub1]\nDefaultValue=0x205\n[1600sub1]\nDefaultValue=0x62000108\n" +
                "[1800sub1]\nDefaultValue=$NODEID+384\n[1801sub1]\nDefaultValue=0x80000285\n");

            Assert.Null(Click(form.Btn_LoadEDS, eds));
            Assert.True(form.Btn_Remove.Enabled && !form.Btn_AddNode.Visible);
            Poll();
            Assert.Equal(new[] { "EMCY 85", "RxPDO 205", "TxPDO 185" }, Rows().Select(r => r.Substring(0, r.IndexOf(" :"))));
        }

        [Fact]
        public void LoadEds_RefusedOrCancelled_LeavesTheNodeOpen()
        {
            Click(form.Btn_Initial);

            // With no [DeviceInfo] section the load fails with code 3. Calling Click with no file
            // then cancels the dialog.
            Assert.Equal("EDS File Load Error = 3", Click(form.Btn_LoadEDS, Eds("[1400sub1]\nDefaultValue=0x201\n")));
            Assert.Null(Click(form.Btn_LoadEDS));
            Assert.True(form.Btn_AddNode.Visible && form.Btn_LoadEDS.Enabled);
            // Node 1 is still free after both attempts, so adding it must succeed.
            AddNode(1);
        }

        [Fact]
        public void LoadEds_WithNoEmergencyObject_ShowsNoEmcyRow()
        {
            Click(form.Btn_Initial);
            // This loads node 1, the default choice, so its TxPDO is 1+0x180=0x181 and no EMCY
            // COB-ID is set.
            Click(form.Btn_LoadEDS, Eds("[DeviceInfo]\n[1800sub1]\nDefaultValue=$NODEID+0x180\n"));

            Hear("81#0110");
            Poll();
            // Nothing was heard on 0x181, so its data shows as zeros. No NMT row appears because
            // nothing was heard on 0x701.
            Assert.Equal(new[] { "TxPDO 181 : 00 00 00 00 00 00 00 00 " }, Rows());
        }

        [Fact]
        public void ChooseNode_ShowsWhatFitsTheNode()
        {
            Click(form.Btn_Initial);
            AddNode(5);

            form.Combo_Node.SelectedIndex = 5;
            Assert.True(form.Btn_AddNode.Visible && form.Btn_LoadEDS.Visible && !form.Btn_Remove.Enabled);
            Assert.Empty(Rows());
            form.Combo_Node.SelectedIndex = 4;
            Assert.True(form.Btn_Remove.Enabled && !form.Btn_AddNode.Visible);
            Assert.NotEmpty(Rows());
        }

        [Fact]
        public void WatchTheBus_ListsWhatTheCardHeardAtEachPoll()
        {
            Click(form.Btn_Initial);
            AddNode(5);

            // The leading "(1.0) can0" is dropped by the card, as in a candump -L log. A state
            // byte of 05 means operational.
            Hear("(1.0) can0 705#05", "85#1122334455667788", "205#0102030405060708", "305#AA", "185#0102");
            Poll();
            string[] rows = Rows();
            Assert.Equal("NMT State: Operation mode", rows[0]);
            Assert.Equal("EMCY 85 : 11 22 33 44 55 66 77 88 ", rows[1]);
            Assert.Equal("RxPDO 205 : 01 02 03 04 05 06 07 08 ", rows[2]);
            Assert.Equal("RxPDO 305 : AA 00 00 00 00 00 00 00 ", rows[3]);
            // Rows 2 to 5 hold the four RxPDOs, so the first TxPDO row is row 6. The two heard
            // bytes are padded with zeros to eight.
            Assert.Equal("TxPDO 185 : 01 02 00 00 00 00 00 00 ", rows[6]);

            // 0x7F masked with 0x7F stays 127, which reads as pre-operational.
            Hear("705#7F");
            Poll();
            Assert.Equal("NMT State: Pre-operation mode", Rows()[0]);
        }

        [Fact]
        public void WatchTheBus_NodeNotRegistered_ShowsNothing()
        {
            Click(form.Btn_Initial);
            AddNode(5);
            form.Combo_Node.SelectedIndex = 5;

            // Node 6 is not registered, so its frames show no rows, even its heartbeat.
            Hear("706#05", "186#01");
            Poll();
            Assert.Empty(Rows());
        }

        [Fact]
        public void RemoveNode_UnregistersTheNode()
        {
            Click(form.Btn_Initial);
            AddNode(5);

            Assert.Null(Click(form.Btn_Remove));
            Assert.True(form.Btn_AddNode.Visible && form.Btn_LoadEDS.Visible);
            Assert.Empty(Rows());
            form.Combo_Node.SelectedIndex = 5;
            AddNode(5);
        }

        [Fact]
        public void Shutdown_StopsTheMasterAndForgetsItsNodes()
        {
            form.Combo_Baud.SelectedIndex = 3;
            Click(form.Btn_Initial);
            AddNode(5);

            Assert.Null(Click(form.Btn_Shutdown));
            Assert.True(form.Combo_Board.Enabled && form.Combo_Baud.Enabled && form.Btn_Initial.Visible);
            // Shutdown resets the baud choice set to index 3 before Initial back to its first
            // entry.
            Assert.Equal("    10 kbps", form.Combo_Baud.Text);
            Assert.False(form.Combo_Node.Enabled || form.Timer1.Enabled);
            Assert.Empty(Rows());
            Click(form.Btn_Initial);
            form.Combo_Node.SelectedIndex = 5;
            // Shutting the board down removed its node table, so node 5 can be added again.
            AddNode(5);
        }

        [Fact]
        public void Close_ShutsTheMasterDown()
        {
            Click(form.Btn_Initial);
            form.Close();

            form = new Form1();
            form.Show();
            // This succeeds only if closing the form removed board 0 from the card's table of
            // started boards.
            Assert.Null(Click(form.Btn_Initial));
        }
    }
}
