// Stand-in for the CPM100 CANopen master card and its CPM100_Net library, which can't be had here. It
// holds only the members Listen_Mode calls, written from those calls, and keeps their state per board.
// Each board's CAN bus is the text file board<N>.can in the folder named by the environment variable
// CPM100_BUS (the current folder when it is unset), one frame a line as ID#DATA in hex, e.g.
// 185#01020304; anything before the last space on a line is ignored, so candump -L logs serve. A board
// is installed when its file exists. What the file holds is what the card has heard: it only listens.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace CPM100_Net
{
    public static class CPM100
    {
        // Return codes.
        private const ushort OK = 0;
        private const ushort BOARD_ERROR = 1;   // no card on the board, started already, or not started
        private const ushort NODE_ERROR = 2;    // node registered already, or not registered
        private const ushort EDS_ERROR = 3;     // EDS file missing or not an EDS
        private const ushort NO_DATA = 15;      // nothing heard yet on the COB-ID

        // Bit 31 of a COB-ID marks it not valid.
        private const uint NOT_VALID = 0x80000000;

        private class Node
        {
            public ushort EmcyID;
            public List<ushort> RxPDO = new List<ushort>();
            public List<ushort> TxPDO = new List<ushort>();
        }

        private class Board
        {
            public byte Mode;
            public Dictionary<byte, Node> Nodes = new Dictionary<byte, Node>();
        }

        // The started boards by number.
        private static Dictionary<byte, Board> Boards = new Dictionary<byte, Board>();

        private static string BusFile(byte board)
        {
            return Path.Combine(Environment.GetEnvironmentVariable("CPM100_BUS") ?? ".", "board" + board + ".can");
        }

        /// <summary>
        /// This returns the data of the last frame heard on the COB-ID, or null while none was heard.
        /// </summary>
        private static byte[] LastFrame(byte board, ushort cobId)
        {
            byte[] data = null;
            uint id;
            string file = BusFile(board);

            if (!File.Exists(file)) return null;
            foreach (string line in File.ReadAllLines(file))
            {
                string frame = line.Trim();
                frame = frame.Substring(frame.LastIndexOf(' ') + 1);
                int sep = frame.IndexOf('#');
                if (sep < 1 || !uint.TryParse(frame.Substring(0, sep), NumberStyles.HexNumber, null, out id) || id != cobId)
                    continue;
                string hex = frame.Substring(sep + 1);
                data = new byte[hex.Length / 2];
                for (int i = 0; i < data.Length; i++)
                    byte.TryParse(hex.Substring(2 * i, 2), NumberStyles.HexNumber, null, out data[i]);
            }
            return data;
        }

        // This copies a heard frame into data, as far as it goes.
        private static ushort CopyFrame(byte[] frame, byte[] data, out byte dataLen)
        {
            dataLen = 0;
            if (frame == null) return NO_DATA;
            dataLen = (byte)frame.Length;
            Array.Copy(frame, data, Math.Min(frame.Length, data.Length));
            return OK;
        }

        // The registered node, or null when the board is not started or the node not registered.
        private static Node Find(byte board, byte node)
        {
            Board b;
            Node n;
            if (Boards.TryGetValue(board, out b) && b.Nodes.TryGetValue(node, out n)) return n;
            return null;
        }

        private static ushort CopyIDs(List<ushort> list, out byte len, ushort[] ids)
        {
            len = (byte)Math.Min(list.Count, ids.Length);
            list.CopyTo(0, ids, 0, len);
            return OK;
        }

        public static ushort CPM100_InitMaster(byte board, byte option, byte baud, byte blockMode)
        {
            if (!File.Exists(BusFile(board)) || Boards.ContainsKey(board)) return BOARD_ERROR;
            Boards[board] = new Board();
            return OK;
        }

        public static ushort CPM100_SetMasterMode(byte board, byte mode, byte blockMode)
        {
            if (!Boards.ContainsKey(board)) return BOARD_ERROR;
            Boards[board].Mode = mode;
            return OK;
        }

        public static ushort CPM100_ShutdownMaster(byte board)
        {
            return Boards.Remove(board) ? OK : BOARD_ERROR;
        }

        public static ushort CPM100_AddNode(byte board, byte node, byte option, ushort delayTime, ushort timeout, byte blockMode)
        {
            if (!Boards.ContainsKey(board)) return BOARD_ERROR;
            if (Boards[board].Nodes.ContainsKey(node)) return NODE_ERROR;
            Boards[board].Nodes[node] = new Node();
            return OK;
        }

        public static ushort CPM100_SetEMCY_List(byte board, byte node, ushort cobId, byte blockMode)
        {
            Node n = Find(board, node);
            if (n == null) return NODE_ERROR;
            n.EmcyID = cobId;
            return OK;
        }

        public static ushort CPM100_InstallPDO_List(byte board, byte node, ushort cobId, byte direction, ushort pdoNumber,
            byte transmissionType, ushort eventTimer, byte numMap, uint[] objectIndexes, byte blockMode)
        {
            Node n = Find(board, node);
            if (n == null) return NODE_ERROR;
            // Direction 0 is a receive PDO, 1 a transmit PDO.
            if (direction == 0)
                n.RxPDO.Add(cobId);
            else
                n.TxPDO.Add(cobId);
            return OK;
        }

        public static ushort CPM100_EDS_Load(byte board, byte node, string fileName, ushort delayTime, ushort timeout, byte blockMode)
        {
            if (!Boards.ContainsKey(board)) return BOARD_ERROR;
            if (Boards[board].Nodes.ContainsKey(node)) return NODE_ERROR;
            if (!File.Exists(fileName)) return EDS_ERROR;

            // The file's INI sections, each a table of its keys; names and keys have no case.
            Dictionary<string, Dictionary<string, string>> sections = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
            Dictionary<string, string> keys = null;
            foreach (string line in File.ReadAllLines(fileName))
            {
                string s = line.Trim();
                int eq = s.IndexOf('=');
                if (s.StartsWith("[") && s.EndsWith("]"))
                {
                    keys = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    sections[s.Substring(1, s.Length - 2).Trim()] = keys;
                }
                else if (keys != null && eq > 0 && !s.StartsWith(";"))
                    keys[s.Substring(0, eq).Trim()] = s.Substring(eq + 1).Trim();
            }
            if (!sections.ContainsKey("DeviceInfo")) return EDS_ERROR;

            Node n = new Node();
            uint id;
            // 1400h-15FFh describe the receive PDOs and 1800h-19FFh the transmit PDOs; 1600h-17FFh
            // between them are the receive PDOs' mappings.
            for (int i = 0x1400; i < 0x1A00; i++)
            {
                if (i == 0x1600) i = 0x1800;
                id = CobId(sections, i.ToString("X") + "sub1", node);
                if (id >= NOT_VALID) continue;
                if (i < 0x1600)
                    n.RxPDO.Add((ushort)id);
                else
                    n.TxPDO.Add((ushort)id);
            }
            id = CobId(sections, "1014", node);
            if (id < NOT_VALID) n.EmcyID = (ushort)id;

            Boards[board].Nodes[node] = n;
            return OK;
        }

        /// <summary>
        /// This returns the DefaultValue of an EDS section as the sum of its terms ($NODEID+0x180, 0x205
        /// or 384), with the node number for $NODEID, or NOT_VALID when it is missing or unreadable.
        /// </summary>
        private static uint CobId(Dictionary<string, Dictionary<string, string>> sections, string section, byte node)
        {
            Dictionary<string, string> keys;
            string value;
            uint sum = 0, term;

            if (!sections.TryGetValue(section, out keys) || !keys.TryGetValue("DefaultValue", out value)) return NOT_VALID;
            foreach (string t in value.Split('+'))
            {
                string s = t.Trim();
                bool ok;
                if (s.Equals("$NODEID", StringComparison.OrdinalIgnoreCase))
                {
                    term = node;
                    ok = true;
                }
                else if (s.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                    ok = uint.TryParse(s.Substring(2), NumberStyles.HexNumber, null, out term);
                else
                    ok = uint.TryParse(s, out term);
                if (!ok) return NOT_VALID;
                sum += term;
            }
            return sum;
        }

        public static ushort CPM100_RemoveNode(byte board, byte node, byte blockMode)
        {
            if (Find(board, node) == null) return NODE_ERROR;
            Boards[board].Nodes.Remove(node);
            return OK;
        }

        public static ushort CPM100_GetEMCYID(byte board, byte node, out ushort id, byte blockMode)
        {
            Node n = Find(board, node);
            id = 0;
            if (n == null) return NODE_ERROR;
            id = n.EmcyID;
            return OK;
        }

        public static ushort CPM100_GetRxPDOID(byte board, byte node, out byte len, ushort[] ids, byte blockMode)
        {
            Node n = Find(board, node);
            len = 0;
            if (n == null) return NODE_ERROR;
            return CopyIDs(n.RxPDO, out len, ids);
        }

        public static ushort CPM100_GetTxPDOID(byte board, byte node, out byte len, ushort[] ids, byte blockMode)
        {
            Node n = Find(board, node);
            len = 0;
            if (n == null) return NODE_ERROR;
            return CopyIDs(n.TxPDO, out len, ids);
        }

        public static ushort CPM100_NMTGetState(byte board, byte node, out byte state, byte blockMode)
        {
            state = 0;
            if (Find(board, node) == null) return NODE_ERROR;
            // The state is in the last heartbeat or boot-up frame, on 0x700 + node.
            byte[] frame = LastFrame(board, (ushort)(0x700 + node));
            if (frame == null || frame.Length == 0) return NO_DATA;
            state = (byte)(frame[0] & 0x7F);
            return OK;
        }

        public static ushort CPM100_ReadLastEMCY(byte board, byte node, out byte stateCode, byte[] data, byte blockMode)
        {
            Node n = Find(board, node);
            byte dataLen;
            stateCode = 0;
            if (n == null) return NODE_ERROR;
            return CopyFrame(LastFrame(board, n.EmcyID), data, out dataLen);
        }

        public static ushort CPM100_GetPDOLastData(byte board, ushort cobId, out byte stateCode, out byte dataLen, byte[] data, byte blockMode)
        {
            stateCode = 0;
            dataLen = 0;
            if (!Boards.ContainsKey(board)) return BOARD_ERROR;
            return CopyFrame(LastFrame(board, cobId), data, out dataLen);
        }
    }
}
