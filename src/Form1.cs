/*
 * Drives one board from a form: the user picks a board and baud rate and initializes, then adds
 * nodes one at a time by installing a fixed PDO layout or loading an EDS file, while a 500 ms
 * timer refills the list box with the selected node's NMT state, last emergency frame and last PDO
 * data. CPM100 calls treat 0 as success, and the handlers show other codes in a message box.
 * Button states enforce the order Initial Master, then Add Node or Load EDS per node, then Remove
 * Node or Shutdown, and ISADD lets node switching restore the right buttons.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using CPM100_Net;

namespace Listen_Mode
{
	public partial class Form1 : Form
	{
        /// <summary>
        /// Node ID from 1 to 127, set from the Node ID combo as index plus one, so index 0 gives
        /// node 1.
        /// </summary>
        private byte NODE = 1;
        /// <summary>
        /// Passed unchanged as the last argument of every CPM100 call except ShutdownMaster.
        /// </summary>
        private byte BlockMode = 1;

        /// <summary>
        /// Indexed directly by node ID, so slot 0 is never used and slots 1 to 127 match the combo;
        /// only 1 (added on this board) or 0 (not added) is ever stored.
        /// </summary>
        private byte[] ISADD = new byte[128];

		public Form1()
		{
			//This call is required by the Windows Form Designer.
			InitializeComponent();
		}
        private void Form1_Load(object sender, System.EventArgs e)
        {
            Combo_Board.Enabled = true;
            Combo_Baud.Enabled = true;
            Combo_Node.Enabled = false;

            // Moving SelectedIndex from -1 to 0 raises each combo's handler, so BOARD becomes 0,
            // BAUD 0 with DelayTime 15, and NODE 1.
            Combo_Board.SelectedIndex = 0;
            Combo_Baud.SelectedIndex = 0;
            Combo_Node.SelectedIndex = 0;

            Btn_Initial.Enabled = true;
            Btn_Shutdown.Enabled = false;

            // These lines must follow the SelectedIndex assignments: the Node ID handler, seeing
            // ISADD[1] as 0, has just enabled Add Node and Load EDS, and these turn them back off
            // until Initial Master succeeds.
            Btn_AddNode.Enabled = false;
            Btn_LoadEDS.Enabled = false;
            Btn_Remove.Enabled = false;

            List_EntryData.Items.Clear();

            for (ushort i = 0; i < 128; i++) ISADD[i] = 0;
        }
        /// <summary>
        /// Shuts the board down on close whether or not it was initialized; the return code is not
        /// checked.
        /// </summary>
        private void Form1_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            CPM100.CPM100_ShutdownMaster(BOARD);
        }

        private void Combo_Board_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // The combo lists boards 0 to 15 in order, so the index is the board number.
            BOARD = (byte)(Combo_Board.SelectedIndex);
        }

        /// <summary>
        /// Set by the combo handlers; BAUD is the Baud Rate combo index, 0 for 10 kbps through 7
        /// for 1000 kbps, and DelayTime is derived from it.
        /// </summary>
        private byte BOARD;
        private byte BAUD;
        private ushort DelayTime;

        private void Combo_Baud_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            BAUD = (byte)(Combo_Baud.SelectedIndex);
            // Slower rates get a larger DelayTime, which is passed to AddNode and EDS_Load: 10
            // kbps gives 15, 20 kbps 7, 50 kbps 3, 125 and 250 kbps 1, and 500 kbps and up 0.
            switch (BAUD)
            {
                case 0:
                    DelayTime = 15;
                    break;
                case 1:
                    DelayTime = 7;
                    break;
                case 2:
                    DelayTime = 3;
                    break;
                case 3:
                case 4:
                    DelayTime = 1;
                    break;
                case 5:
                case 6:
                case 7:
                    DelayTime = 0;
                    break;
                default:
                    break;
            }
        }

        private void Combo_Node_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            NODE = (byte)(Combo_Node.SelectedIndex + 1);
            // Since entries are only 0 or 1, exactly one branch runs. Hiding Add Node and Load EDS
            // uncovers Remove Node, which the Designer places at the same spot, and an added
            // node's list is filled at once instead of on the next tick.
            if (ISADD[NODE] == 1)
            {
                Btn_AddNode.Enabled = false; Btn_AddNode.Visible = false;
                Btn_LoadEDS.Enabled = false; Btn_LoadEDS.Visible = false;
                Btn_Remove.Enabled = true;
                UpdateList();
            }
            else if (ISADD[NODE] == 0)
            {
                Btn_AddNode.Enabled = true; Btn_AddNode.Visible = true;
                Btn_LoadEDS.Enabled = true; Btn_LoadEDS.Visible = true;
                Btn_Remove.Enabled = false;
                List_EntryData.Items.Clear();
            }
        }

        /// <summary>
        /// Reused by every handler and by UpdateList; the Windows Forms timer ticks on the UI
        /// thread, so no call interleaves with another.
        /// </summary>
        private ushort ret;
        private string errstr;

        private void Btn_Initial_Click(object sender, System.EventArgs e)
        {
            // A nonzero return leaves every control unchanged, so the user can pick another board
            // or baud rate and retry.
            ret = CPM100.CPM100_InitMaster(BOARD, 0, BAUD, BlockMode);
            if (ret != 0)
            {
                errstr = "Initial Error, = " + ret.ToString("D");
                MessageBox.Show(errstr);
            }
            else
            {
                Combo_Board.Enabled = false;
                Combo_Baud.Enabled = false;
                Combo_Node.Enabled = true;
                // Hiding Initial Master uncovers Shutdown, which shares its position in the
                // Designer.
                Btn_Initial.Enabled = false; Btn_Initial.Visible = false;
                Btn_Shutdown.Enabled = true;
                Btn_AddNode.Enabled = true; Btn_AddNode.Visible = true;
                Btn_LoadEDS.Enabled = true; Btn_LoadEDS.Visible = true;

                // Mode setting and timer polling start only after a successful initialization; the
                // mode call's return value is not checked.
                CPM100.CPM100_SetMasterMode(BOARD, 1, BlockMode);
                Timer1.Enabled = true;
            }
        }

        private void Btn_Shutdown_Click(object sender, System.EventArgs e)
        {
            ret = CPM100.CPM100_ShutdownMaster(BOARD);
            if (ret != 0)
            {
                errstr = "Shutdown Error, = " + ret.ToString("D");
                MessageBox.Show(errstr);
            }
            else
            {
                Combo_Board.Enabled = true;
                Combo_Baud.Enabled = true;
                Combo_Node.Enabled = false;
                // Resetting the baud index raises its handler, so BAUD and DelayTime return to the
                // 10 kbps values; the board and node selections are kept.
                Combo_Baud.SelectedIndex = 0;
                Btn_Initial.Enabled = true; Btn_Initial.Visible = true;
                Btn_Shutdown.Enabled = false;
                Btn_AddNode.Enabled = false; Btn_AddNode.Visible = true;
                Btn_LoadEDS.Enabled = false; Btn_LoadEDS.Visible = true;
                Btn_Remove.Enabled = false;

                // Every node is forgotten, so a later Initial Master starts with no node marked as
                // added.
                for (ushort i = 0; i < 128; i++) ISADD[i] = 0;

                List_EntryData.Items.Clear();
                Timer1.Enabled = false;
            }
        }

        private void Btn_AddNode_Click(object sender, System.EventArgs e)
        {
            uint[] ObIndex = new uint[8];
            ushort CobID, PdoIndex;
            byte NumMap;
            ushort MapIndex;

            // Uses fixed arguments 2 and 200 plus the baud-derived DelayTime; only on success is
            // the node marked and its emergency and PDO lists set up.
            ret = CPM100.CPM100_AddNode(BOARD, NODE, 2, DelayTime, 200, BlockMode);
            if (ret != 0)
            {
                errstr = "AddNode Error, = " + ret.ToString("D");
                MessageBox.Show(errstr);
            }
            else
            {
                ISADD[NODE] = 1;

                Btn_AddNode.Enabled = false; Btn_AddNode.Visible = false;
                Btn_LoadEDS.Enabled = false; Btn_LoadEDS.Visible = false;
                Btn_Remove.Enabled = true;

                // The third argument is 128 plus the node, so node 5 gives 133 (0x85).
                CPM100.CPM100_SetEMCY_List(BOARD, NODE, (ushort) (128 + NODE), BlockMode);

                // Installs four PDOs; the first maps eight entries and the other three four each.
                // ObIndex is reused across passes without clearing, and NumMap tells the call how
                // many entries count.
                for (PdoIndex = 0; PdoIndex < 4; PdoIndex++)
                {
                    // The COB-ID is 0x200 + node + 0x100 per PDO, giving 0x200, 0x300, 0x400 and
                    // 0x500 plus the node. Node 5 with PdoIndex 2 gives 0x405.
                    CobID = (ushort)(512 + NODE + 256 * PdoIndex);
                    if (PdoIndex == 0)
                        NumMap = 8;
                    else
                        NumMap = 4;
                    for (MapIndex = 0; MapIndex < NumMap; MapIndex++)
                    {
                        // Each entry packs a 16-bit object index, 8-bit subindex and 8-bit bit
                        // length. PdoIndex 0, MapIndex 2 gives 0x62000108 + 0x200 = 0x62000308:
                        // index 0x6200, subindex 3, 8 bits. Later PDOs continue the subindex
                        // count: PdoIndex 2, MapIndex 1 gives 0x64110110 + 0x100 * (1 + 4) =
                        // 0x64110610, subindex 6, 16 bits.
                        if (PdoIndex == 0)
                            ObIndex[MapIndex] = (uint)(0x62000108 + 0x100 * MapIndex);
                        else
                            ObIndex[MapIndex] = (uint)(0x64110110 + 0x100 * (MapIndex + (PdoIndex - 1) * NumMap));
                    }
                    // The fourth argument is 0 for this 0x200-based group and 1 for the
                    // 0x180-based group below; the PDO number passed runs from 1 to 4.
                    CPM100.CPM100_InstallPDO_List(BOARD, NODE, CobID, 0, (ushort)(PdoIndex + 1), 255, 0, NumMap, ObIndex, BlockMode);
                }

                for (PdoIndex = 0; PdoIndex < 4; PdoIndex++)
                {
                    // Same scheme from 0x180: 0x180, 0x280, 0x380 and 0x480 plus the node, so node
                    // 5 with PdoIndex 0 gives 0x185. Mappings use 0x6000 and 0x6401 where the
                    // group above uses 0x6200 and 0x6411.
                    CobID = (ushort)(384 + NODE + 256 * PdoIndex);
                    if (PdoIndex == 0)
                        NumMap = 8;
                    else
                        NumMap = 4;

                    for (MapIndex = 0; MapIndex < NumMap; MapIndex++)
                    {
                        if (PdoIndex == 0)
                            ObIndex[MapIndex] = (uint)(0x60000108 + 0x100 * MapIndex);
                        else
                            ObIndex[MapIndex] = (uint)(0x64010110 + 0x100 * (MapIndex + (PdoIndex - 1) * NumMap));
                    }
                    CPM100.CPM100_InstallPDO_List(BOARD, NODE, CobID, 1, (ushort)(PdoIndex + 1), 255, 0, NumMap, ObIndex, BlockMode);
                }
            }
        }

        private void Btn_LoadEDS_Click(object sender, System.EventArgs e)
        {
            OpenFileDialog OpenFileDialog1 = new OpenFileDialog();

            OpenFileDialog1.Filter = "EDS files (*.eds)|*.eds";
            OpenFileDialog1.FilterIndex = 1 ;

            // A cancelled dialog changes nothing; on success the node is marked and the buttons
            // switch as after Add Node, but no emergency or PDO lists are installed here.
            if (OpenFileDialog1.ShowDialog() == DialogResult.OK )
            {
                ret = CPM100.CPM100_EDS_Load(BOARD, NODE, OpenFileDialog1.FileName, DelayTime, 200, BlockMode);
                if (ret != 0)
                {
                    MessageBox.Show("EDS File Load Error = " + ret.ToString("D"));
                    return;
                }
                ISADD[NODE] = 1;

                Btn_AddNode.Enabled = false; Btn_AddNode.Visible = false;
                Btn_LoadEDS.Enabled = false; Btn_LoadEDS.Visible = false;
                Btn_Remove.Enabled = true;
            }
        }

        private void Btn_Remove_Click(object sender, System.EventArgs e)
        {
            // On failure ISADD and the buttons stay as they were, so the node still counts as
            // added.
            ret = CPM100.CPM100_RemoveNode(BOARD, NODE, BlockMode);
            if (ret != 0)
            {
                errstr = "RemoveNode Error, = " + ret.ToString("D");
                MessageBox.Show(errstr);
            } 
            else 
            {
                ISADD[NODE] = 0;
                Btn_AddNode.Enabled = true; Btn_AddNode.Visible = true;
                Btn_LoadEDS.Enabled = true; Btn_LoadEDS.Visible = true;
                Btn_Remove.Enabled = false;
                List_EntryData.Items.Clear();
            } 
        }

        /// <summary>
        /// Rebuilds the list on each call: an NMT state line, the last emergency frame, then one
        /// line per receive and per transmit PDO. A section whose query fails is skipped, so the
        /// list can be partial.
        /// </summary>
        private void UpdateList()
        {
            byte len, nmtstate, stateCode, dataLen;
            ushort i, j;

            ushort[] IDN = new ushort[10];

            List_EntryData.Items.Clear();

            ret = CPM100.CPM100_NMTGetState(BOARD, NODE, out nmtstate, BlockMode);
            if (ret == 0)
            {
                String s = "NMT State:";

                // Only 4, 5 and 127 get a name; any other state leaves the line as the bare label.
                switch (nmtstate)
                {
                    case 4:
                        s += " Stop mode";
                        break;
                    case 5:
                        s +=" Operation mode";
                        break;
                    case 127:
                        s += " Pre-operation mode";
                        break;
                }
                List_EntryData.Items.Add(s);
            }

            ushort EmcyID;
            byte[] emcyBuf;
            byte[] rxBuf;
            byte[] txBuf;

            ret = CPM100.CPM100_GetEMCYID(BOARD, NODE, out EmcyID, BlockMode);
            // An emergency ID of 0 is taken as none set, so no EMCY line is added.
            if ((ret == 0) && (EmcyID != 0))
            {
                emcyBuf = new byte[8];
                ret = CPM100.CPM100_ReadLastEMCY(BOARD, NODE, out stateCode, emcyBuf, BlockMode);
                // Return code 15 is accepted as well as 0, and the buffer is printed in both
                // cases.
                if ((ret == 0) || (ret == 15))
                {
                    String s = "EMCY " + EmcyID.ToString("X") + " : ";
                    for (i = 0; i < 8; i++)
                        s += emcyBuf[i].ToString("X2") + " ";
                    List_EntryData.Items.Add(s);
                }
            }

            // The call fills len and IDN, which has room for 10 IDs.
            ret = CPM100.CPM100_GetRxPDOID(BOARD, NODE, out len, IDN, BlockMode);
            if (ret == 0)
            {
                rxBuf = new byte[8];

                for (i = 0; i < len; i++)
                {
                    // Zeroing before each read keeps the previous PDO's bytes out of this line if
                    // fewer are written; dataLen is not used, so all eight bytes are always
                    // printed.
                    for (j = 0; j < 8; j++)
                        rxBuf[j] = 0;

                    // Last data is looked up by the PDO's ID, not by node.
                    ret = CPM100.CPM100_GetPDOLastData(BOARD, IDN[i], out stateCode, out dataLen, rxBuf, BlockMode);
                    if ((ret == 0) || (ret == 15))
                    {
                        String s = "RxPDO " + IDN[i].ToString("X") + " : ";
                        for (j = 0; j < 8; j++)
                            s += rxBuf[j].ToString("X2") + " ";
                        List_EntryData.Items.Add(s);
                    }
                }
            }

            // Same pass as for receive PDOs, using the node's transmit PDO IDs.
            ret = CPM100.CPM100_GetTxPDOID(BOARD, NODE, out len, IDN, BlockMode);
            if (ret == 0)
            {
                txBuf = new byte[8];

                for (i = 0; i < len; i++)
                {
                    for (j = 0; j < 8; j++)
                        txBuf[j] = 0;

                    ret = CPM100.CPM100_GetPDOLastData(BOARD, IDN[i], out stateCode, out dataLen, txBuf, BlockMode);
                    if ((ret == 0) || (ret == 15))
                    {
                        String s = "TxPDO " + IDN[i].ToString("X") + " : ";
                        for (j = 0; j < 8; j++)
                            s += txBuf[j].ToString("X2") + " ";
                        List_EntryData.Items.Add(s);
                    }
                }
            }
        }

        /// <summary>
        /// Fires every 500 ms from a successful Initial Master until Shutdown and refreshes
        /// whichever node is selected, whether or not ISADD marks it as added.
        /// </summary>
        private void Timer1_Tick(object sender, System.EventArgs e)
        {
            UpdateList();
        }
    }
}
