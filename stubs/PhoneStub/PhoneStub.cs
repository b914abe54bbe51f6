// Stand-in for the mobile phone (a device, not rebuilt here): it answers the AT commands that
// Evletia.NokiaAPI sends, on stdin/stdout, which socat joins to a pseudo-terminal:
//   socat pty,raw,echo=0,link=COM1 EXEC:"mono stubs/PhoneStub/bin/Debug/net48/PhoneStub.exe COM1"
// Each SMS it is asked to send is written as "<number> <text>" to COM1.sent; each line
// "<sender> <text>" added to COM1.in arrives as an incoming SMS. Its PDU code is its own.
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace PhoneStub
{
    /// <summary>
    /// A phone with SMS memories SM and ME, phonebooks SM and ME, and fixed identity values.
    /// </summary>
    public class Phone
    {
        private const string Gsm =
            "@\u00A3$\u00A5\u00E8\u00E9\u00F9\u00EC\u00F2\u00C7\n\u00D8\u00F8\r\u00C5\u00E5" +
            "\u0394_\u03A6\u0393\u039B\u03A9\u03A0\u03A8\u03A3\u0398\u039E\u001B\u00C6\u00E6\u00DF\u00C9" +
            " !\"#\u00A4%&'()*+,-./0123456789:;<=>?\u00A1ABCDEFGHIJKLMNOPQRSTUVWXYZ\u00C4\u00D6\u00D1\u00DC\u00A7" +
            "\u00BFabcdefghijklmnopqrstuvwxyz\u00E4\u00F6\u00F1\u00FC\u00E0";
        // Escaped characters: 27 then the septet whose code is the character's place in this string.
        private const string GsmExtension = "..........\f.........^...................{}.....\\............[~].|....................................\u20AC";

        private Stream output = Console.OpenStandardOutput();
        private string name;
        private Hashtable messages = new Hashtable();
        private Hashtable phonebooks = new Hashtable();
        private string[] smsStores = { "SM", "SM", "SM" };
        private string phonebookStore = "SM";
        private bool incomingEvents = false;
        private int messageReference = 0;
        private string pendingCommand = null;

        public static void Main(string[] args)
        {
            new Phone(args.Length > 0 ? args[0] : "COM1").Run();
        }

        public Phone(string name)
        {
            this.name = name;
            foreach (string store in new string[] { "SM", "ME" }) {
                messages[store] = new SortedList();
                phonebooks[store] = new SortedList();
            }
        }

        private void Run()
        {
            new Thread(new ThreadStart(WatchIncoming)).Start();
            Stream input = Console.OpenStandardInput();
            StringBuilder line = new StringBuilder();
            int b;
            while ((b = input.ReadByte()) >= 0) {
                // A command ends with CR; a PDU after the "> " prompt ends with Ctrl-Z.
                if ((pendingCommand == null && b == '\r') || (pendingCommand != null && b == 26)) {
                    string text = line.ToString().Trim();
                    line.Length = 0;
                    if (pendingCommand != null) {
                        Reply(TakePdu(pendingCommand, text));
                        pendingCommand = null;
                    } else if (text.Length > 0) {
                        Reply(Answer(text));
                    }
                } else if (b != '\n' || pendingCommand != null) {
                    line.Append((char)b);
                }
            }
            Environment.Exit(0);
        }

        private void Write(string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            lock (output) {
                output.Write(bytes, 0, bytes.Length);
                output.Flush();
            }
        }

        /// <summary>
        /// Writes an answer: null for ERROR, "> " for the PDU prompt, else the lines before OK.
        /// </summary>
        private void Reply(string answer)
        {
            if (answer == null) {
                Write("\r\nERROR\r\n");
            } else if (answer == "> ") {
                Write("\r\n> ");
            } else {
                Write((answer.Length > 0 ? "\r\n" + answer + "\r\n" : "") + "\r\nOK\r\n");
            }
        }

        private string Answer(string command)
        {
            string cmd = command.ToUpper();
            Match m;
            switch (cmd) {
                // These commands only answer OK: this stub never echoes a command back and its ATZ
                // resets nothing, whereas a phone echoes by default and on ATZ goes back to its
                // stored profile.
                case "AT": case "ATE0": case "ATZ": case "AT+CMGF=0":
                    return "";
                // Signal, battery and identity answers are fixed strings here, where a phone
                // reports measured values and its own identity.
                case "AT+CSQ": return "+CSQ: 15,99";
                case "AT+CBC": return "+CBC: 0,80";
                case "AT+CGMI": return "Phone Stub";
                case "AT+CGMM": return "Stub 1";
                case "AT+CGMR": return "V 1.00";
                case "AT+CGSN": return "350000000000001";
                case "AT+CNMI=1,2": incomingEvents = true; return "";
                case "AT+CNMI=0,0": incomingEvents = false; return "";
                case "AT+CPMS?":
                    return string.Format("+CPMS: \"{0}\",{1},20,\"{2}\",{3},20,\"{4}\",{5},20", smsStores[0], Store(0).Count, smsStores[1], Store(1).Count, smsStores[2], Store(2).Count);
                case "AT+CPBS=?": return "+CPBS: (\"SM\",\"ME\")";
                case "AT+CPBS?": return "+CPBS: \"" + phonebookStore + "\"," + Phonebook().Count + ",250";
                case "AT+CPBR=?": return "+CPBR: (1-250),40,14";
            }
            if ((m = Regex.Match(cmd, "^AT\\+CPMS=(.*)$")).Success) {
                string[] stores = m.Groups[1].Value.Replace("\"", "").Split(',');
                foreach (string store in stores) {
                    if (!messages.Contains(store)) return null;
                }
                stores.CopyTo(smsStores, 0);
                return string.Format("+CPMS: {0},20,{1},20,{2},20", Store(0).Count, Store(1).Count, Store(2).Count);
            }
            if ((m = Regex.Match(cmd, "^AT\\+CMG[SW]=\\d+(,[0-3])?$")).Success) {
                pendingCommand = cmd;
                return "> ";
            }
            if ((m = Regex.Match(cmd, "^AT\\+CMSS=(\\d+)(,\"([+\\d]+)\",\\d+)?$")).Success) {
                string[] sms = (string[])Store(1)[int.Parse(m.Groups[1].Value)];
                if (sms == null || !IsSubmit(sms[1])) return null;
                Sent(sms[1], m.Groups[3].Value);
                return "+CMSS: " + (++messageReference % 256);
            }
            if ((m = Regex.Match(cmd, "^AT\\+CMGR=(\\d+)$")).Success) {
                string[] sms = (string[])Store(0)[int.Parse(m.Groups[1].Value)];
                if (sms == null) return null;
                string answer = "+CMGR: " + sms[0] + ",," + TpduLength(sms[1]) + "\r\n" + sms[1];
                if (sms[0] == "0") sms[0] = "1";
                return answer;
            }
            if (cmd == "AT+CMGL=4") {
                StringBuilder list = new StringBuilder();
                foreach (DictionaryEntry e in Store(0)) {
                    string[] sms = (string[])e.Value;
                    list.Append((list.Length > 0 ? "\r\n" : "") + "+CMGL: " + e.Key + "," + sms[0] + ",," + TpduLength(sms[1]) + "\r\n" + sms[1]);
                }
                return list.ToString();
            }
            if ((m = Regex.Match(cmd, "^AT\\+CMGD=(\\d+)$")).Success) {
                int index = int.Parse(m.Groups[1].Value);
                if (!Store(0).Contains(index)) return null;
                Store(0).Remove(index);
                return "";
            }
            if ((m = Regex.Match(cmd, "^AT\\+CPBS=\"(\\w+)\"$")).Success) {
                if (!phonebooks.Contains(m.Groups[1].Value)) return null;
                phonebookStore = m.Groups[1].Value;
                return "";
            }
            if ((m = Regex.Match(cmd, "^AT\\+CPBR=(\\d+)(,(\\d+))?$")).Success) {
                int first = int.Parse(m.Groups[1].Value);
                int last = m.Groups[3].Success ? int.Parse(m.Groups[3].Value) : first;
                StringBuilder list = new StringBuilder();
                foreach (DictionaryEntry e in Phonebook()) {
                    if ((int)e.Key >= first && (int)e.Key <= last)
                        list.Append((list.Length > 0 ? "\r\n" : "") + "+CPBR: " + e.Key + "," + e.Value);
                }
                return list.Length == 0 && !m.Groups[3].Success ? null : list.ToString();
            }
            // The name keeps its case, so it is taken from the command as sent.
            if ((m = Regex.Match(command, "^AT\\+CPBW=(\\d*)(,(\"[+\\d]+\",\\d+,\".*\"))?$", RegexOptions.IgnoreCase)).Success) {
                int index = m.Groups[1].Value.Length > 0 ? int.Parse(m.Groups[1].Value) : 1;
                if (!m.Groups[3].Success) {
                    Phonebook().Remove(index);
                    return "";
                }
                if (m.Groups[1].Value.Length == 0) {
                    while (Phonebook().Contains(index)) index++;
                }
                if (index > 250) return null;
                Phonebook()[index] = m.Groups[3].Value;
                return "";
            }
            return null;
        }

        /// <summary>
        /// Handles the PDU that follows AT+CMGS or AT+CMGW.
        /// </summary>
        private string TakePdu(string command, string pdu)
        {
            string[] parts = command.Substring(8).Split(',');
            if (!Regex.IsMatch(pdu, "^([0-9A-F]{2})+$") || TpduLength(pdu) != int.Parse(parts[0])) return null;
            if (command.StartsWith("AT+CMGS")) {
                if (!IsSubmit(pdu)) return null;
                Sent(pdu, "");
                return "+CMGS: " + (++messageReference % 256);
            }
            return "+CMGW: " + Add(1, parts.Length > 1 ? parts[1] : "2", pdu);
        }

        private SortedList Store(int which)
        {
            return (SortedList)messages[smsStores[which]];
        }

        private SortedList Phonebook()
        {
            return (SortedList)phonebooks[phonebookStore];
        }

        private int Add(int which, string status, string pdu)
        {
            int index = 1;
            while (Store(which).Contains(index)) index++;
            Store(which)[index] = new string[] { status, pdu };
            return index;
        }

        private static int TpduLength(string pdu)
        {
            return pdu.Length / 2 - Convert.ToInt32(pdu.Substring(0, 2), 16) - 1;
        }

        private static bool IsSubmit(string pdu)
        {
            return (Convert.ToInt32(pdu.Substring(TpduStart(pdu), 2), 16) & 3) == 1;
        }

        private static int TpduStart(string pdu)
        {
            return 2 + 2 * Convert.ToInt32(pdu.Substring(0, 2), 16);
        }

        /// <summary>
        /// Records an SMS-SUBMIT as sent, to its own number or the one given.
        /// </summary>
        private void Sent(string pdu, string toNumber)
        {
            int p = TpduStart(pdu);
            int type = Convert.ToInt32(pdu.Substring(p, 2), 16);
            int digits = Convert.ToInt32(pdu.Substring(p + 4, 2), 16);
            string number = (pdu.Substring(p + 6, 2) == "91" ? "+" : "") + Swap(pdu.Substring(p + 8, (digits + 1) / 2 * 2)).Substring(0, digits);
            p += 8 + (digits + 1) / 2 * 2 + 4;
            int vpf = (type >> 3) & 3;
            p += vpf == 0 ? 0 : vpf == 2 ? 2 : 14;
            int udl = Convert.ToInt32(pdu.Substring(p, 2), 16);
            string text = "";
            bool escape = false;
            for (int i = 0; i < udl; i++) {
                int bit = i * 7;
                int septet = Convert.ToInt32(pdu.Substring(p + 2 + bit / 8 * 2, 2), 16) >> (bit % 8);
                if (bit % 8 > 1) septet |= Convert.ToInt32(pdu.Substring(p + 4 + bit / 8 * 2, 2), 16) << (8 - bit % 8);
                septet &= 0x7F;
                if (escape) text += GsmExtension[septet];
                else if (septet != 27) text += Gsm[septet];
                escape = !escape && septet == 27;
            }
            lock (this) {
                File.AppendAllText(name + ".sent", (toNumber.Length > 0 ? toNumber : number) + " " + text + "\n");
            }
        }

        /// <summary>
        /// Builds the SMS-DELIVER of an incoming SMS, stores it and reports it when asked to.
        /// </summary>
        private void Receive(string sender, string text)
        {
            ArrayList septets = new ArrayList();
            foreach (char c in text) {
                if (Gsm.IndexOf(c) >= 0) {
                    septets.Add(Gsm.IndexOf(c));
                } else {
                    septets.Add(27);
                    septets.Add(GsmExtension.IndexOf(c));
                }
            }
            byte[] ud = new byte[(septets.Count * 7 + 7) / 8];
            for (int i = 0; i < septets.Count; i++) {
                int bit = i * 7;
                int septet = (int)septets[i];
                ud[bit / 8] |= (byte)(septet << (bit % 8));
                if (bit % 8 > 1) ud[bit / 8 + 1] |= (byte)(septet >> (8 - bit % 8));
            }
            string digits = sender.TrimStart('+');
            // The service centre address and the zero time-zone octet are fixed here, where a
            // phone takes them from the network that delivered the message.
            string pdu = "06915404000000" + "04" + digits.Length.ToString("X2") + (sender.StartsWith("+") ? "91" : "81")
                + Swap(digits.Length % 2 == 0 ? digits : digits + "F") + "0000" + Swap(DateTime.Now.ToString("yyMMddHHmmss") + "00")
                + septets.Count.ToString("X2") + BitConverter.ToString(ud).Replace("-", "");
            // Every arrival is stored in the third AT+CPMS memory, even when it is also written to
            // the port as +CMT below, unlike a phone under AT+CNMI=1,2, which passes an ordinary
            // message straight to the computer without storing it.
            lock (this) {
                Add(2, "0", pdu);
            }
            if (incomingEvents) {
                Write("\r\n+CMT: ," + TpduLength(pdu) + "\r\n" + pdu + "\r\n");
            }
        }

        private static string Swap(string digits)
        {
            StringBuilder swapped = new StringBuilder();
            for (int i = 0; i + 1 < digits.Length; i += 2) {
                swapped.Append(digits[i + 1]).Append(digits[i]);
            }
            return swapped.ToString();
        }

        /// <summary>
        /// Takes each new line "&lt;sender&gt; &lt;text&gt;" of the .in file as an incoming SMS.
        /// </summary>
        private void WatchIncoming()
        {
            long position = 0;
            while (true) {
                Thread.Sleep(200);
                if (!File.Exists(name + ".in")) continue;
                using (FileStream file = new FileStream(name + ".in", FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
                    if (file.Length < position) position = 0;
                    file.Position = position;
                    string added = new StreamReader(file).ReadToEnd();
                    int end = added.LastIndexOf('\n') + 1;
                    position += Encoding.UTF8.GetByteCount(added.Substring(0, end));
                    foreach (string line in added.Substring(0, end).Split('\n')) {
                        int space = line.IndexOf(' ');
                        if (space > 0) Receive(line.Substring(0, space), line.Substring(space + 1).TrimEnd('\r'));
                    }
                }
            }
        }
    }
}
