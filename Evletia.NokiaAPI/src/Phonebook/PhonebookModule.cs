using System;
using System.Collections;
using System.Text.RegularExpressions;
using Evletia.NokiaAPI.Common;
using Evletia.SerialComm.Framework;
using Evletia.SerialComm.Framework.Interfaces;
using Evletia.SerialComm.Framework.Phonebook;
using Evletia.SerialComm.IO;

namespace Evletia.NokiaAPI.Phonebook {
	/// <summary>
	/// API module that handles access to the phone's address book and allows you to set up contact names that match
	/// telephone numbers so that when an incoming telephone call occures, you can associate the caller with a name.
	/// </summary>
	public class PhonebookModule : ApiModuleBase, IPhonebookModule {
    /// <summary>
    /// A cache of the memory stores supported by the phone that can be used to store phonebook entries
    /// </summary>
    private Hashtable memoryStoreCache;

    /// <summary>
    /// Initializes the <see cref="PhonebookModule"/> with an <see cref="ISerialIO"/> object which is responsible 
    /// for communications with the serial port and see also type <see cref="ApiModuleBase"/>
    /// </summary>
    /// <param name="iSerialIO">The <see cref="ISerialIO"/> object that is responsible for communications with the serial port.</param>
    public PhonebookModule(ISerialIO iSerialIO) : base(iSerialIO){}

    #region IPhonebookModule Members

		/// <summary>
    /// See parent interface <see cref="IPhonebookModule.CurrentPhonebookMemoryStore"/> for details
    /// </summary>
    public MemoryStore CurrentPhonebookMemoryStore {
      get {return GetCurrentPhonebookMemoryStore();}
      set {SetCurrentPhonebookMemoryStore(value);}
    }
    /// <summary>
    /// See parent interface <see cref="IPhonebookModule.AddPhonebookEntry"/> for details
    /// </summary>
		public bool AddPhonebookEntry(PhonebookEntry p) {
      // An empty index before the first comma lets the phone pick the free slot; the number, type
      // and name are sent as given, so a quote inside the name breaks the command.
      string response = SendCommand("AT+CPBW=,\"" + p.Number + "\"," + (int) p.NumberType + ",\"" + p.Name + "\"\r\n");
      return Util.CheckResponseOK(ref response);
		}
    /// <summary>
    /// See parent interface <see cref="IPhonebookModule.EditPhonebookEntry"/> for details
    /// </summary>
    public bool EditPhonebookEntry(PhonebookEntry p) {
      // Same write as AddPhonebookEntry but with an explicit index, which overwrites that slot.
      string response = SendCommand("AT+CPBW=" + p.Index + ",\"" + p.Number + "\"," + (int) p.NumberType + ",\"" + p.Name + "\"\r\n");
      return Util.CheckResponseOK(ref response);
    }
    /// <summary>
    /// See parent interface <see cref="IPhonebookModule.RemovePhonebookEntry"/> for details
    /// </summary>
    public bool RemovePhonebookEntry(int index) {
      // A write with only the index and no number clears that slot.
      string response = SendCommand("AT+CPBW=" + index + "\r\n");
      return Util.CheckResponseOK(ref response);
    }
    /// <summary>
    /// See parent interface <see cref="IPhonebookModule.ReadPhonebookEntry"/> for details
    /// </summary>
    public PhonebookEntry ReadPhonebookEntry(int entry) {
      PhonebookEntry retval = null;
      string response = SendCommand("AT+CPBR=" + entry + "\r\n");
      if(Util.CheckResponseOK(ref response)){
        // Names only match letters, digits, underscore and whitespace, so an entry whose name
        // holds punctuation yields null even though the command succeeded.
        Regex regex = new Regex("\\+CPBR: (\\d+),\"([\\+\\d]+)\",(\\d+),\"([\\w\\s]+)\"");
        Match match = regex.Match(response);
        if(match.Success)
          retval = new PhonebookEntry(Int32.Parse(match.Result("$1")), match.Result("$2"), (NumberType) Int32.Parse(match.Result("$3")), match.Result("$4"));
      }
      return retval;
    }
    /// <summary>
    /// Checks whether or not a memory store is supported by this device to store phonebook entries in
    /// </summary>
    /// <param name="ms">The memory store to check support for</param>
    /// <returns>True if the memory store is supported, false otherwise</returns>
    public bool IsMemoryStoreSupported(MemoryStore ms){
      // The cache is filled lazily on first use and is never refreshed afterwards unless
      // GetSupportedMemoryStores is called directly.
      if(memoryStoreCache == null)
        GetSupportedMemoryStores();
      return memoryStoreCache.Contains(ms);
    }
    /// <summary>
    /// Retrieves a list of memory stores supported by this device to store phonebook entries in
    /// </summary>
    /// <returns>An ArrayList containing supported phonebook memory stores</returns>
    public ArrayList GetSupportedMemoryStores() {
      // The cache is replaced before the query, so a failed query leaves it empty and
      // IsMemoryStoreSupported then reports false for every store.
      memoryStoreCache = new Hashtable();

      string checkForSupportCommand = "AT+CPBS=?\r\n";
      string response = SendCommand(checkForSupportCommand);

      if(Util.CheckResponseOK(ref response)) {
        Regex regex = new Regex("\\\"(\\w+)\\\"");
        MatchCollection matches = regex.Matches(response);
        foreach(Match match in matches)
          memoryStoreCache.Add(FrameworkUtil.StringToMemoryStore(match.Result("$1")), null);
      }
      return new ArrayList(memoryStoreCache.Keys);
    }

		/// <summary>
    /// See parent interface <see cref="IPhonebookModule.GetAddressBook"/> for details
    /// </summary>
		public Hashtable GetAddressBook() {
			Hashtable retval = new Hashtable();
      string entryInterval = null;
      Match match;
      Regex regex;
      
      // find out supported number of entries & read all entries
      string response = SendCommand("AT+CPBR=?\r\n");
      if(Util.CheckResponseOK(ref response)){
        // The test reply gives the index range, for example "(1-250)", which becomes
        // "AT+CPBR=1,250".
        regex = new Regex("\\+CPBR: \\((\\d+)-(\\d+)\\)");
        match = regex.Match(response);
        if(match.Success)
          entryInterval = "AT+CPBR=" + match.Result("$1") + "," + match.Result("$2") + "\r\n";
      }
      if(entryInterval == null)
      // if it's not possible to retrieve the supported entries total, assume the standard range of 200
        entryInterval = "AT+CPBR=1,200\r\n";

      response = SendCommand(entryInterval);
      if(Util.CheckResponseOK(ref response)){
        // Entries whose name or number does not fit this pattern are skipped without notice.
        regex = new Regex("\\+CPBR: (\\d+),\"([\\+\\d]+)\",(\\d+),\"([\\w\\s]+)\"");
        MatchCollection matches = regex.Matches(response);
        foreach(Match m in matches) {
          PhonebookEntry entry = new PhonebookEntry(Int32.Parse(m.Result("$1")), m.Result("$2"), (NumberType) Int32.Parse(m.Result("$3")), m.Result("$4"));
          // Keyed by number so callers can look up a sender; of two entries with the same number
          // the first is kept.
          if(!retval.Contains(entry.Number))
            retval.Add(entry.Number, entry);
        }
      }
      return retval;
		}
    private MemoryStore GetCurrentPhonebookMemoryStore() {
      string command = "AT+CPBS?\r\n";
      string response = SendCommand(command);
      // Requires digits or commas after the quoted store name, so a reply carrying only the name
      // fails and throws.
      Regex regex = new Regex("\\+CPBS: \\\"(\\w+)\\\"[\\d,]+");
      if(Util.CheckResponseOK(ref response)){
        Match match = regex.Match(response);
        if(match.Success) {
          return FrameworkUtil.StringToMemoryStore(match.Result("$1"));
        }
      }
      throw new CommandFailedException(command, response);
    }
    private void SetCurrentPhonebookMemoryStore(MemoryStore ms) {
      string command = "AT+CPBS=\"" + FrameworkUtil.MemoryStoreToString(ms) + "\"\r\n";
      string response = SendCommand(command);
      if(!Util.CheckResponseOK(ref response))
        throw new CommandFailedException(command, response);
    }
    #endregion
  }
}
