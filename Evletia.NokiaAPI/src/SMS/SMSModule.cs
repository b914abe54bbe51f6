using System;
using System.Collections;
using System.Text.RegularExpressions;
using System.Threading;
using Evletia.NokiaAPI.Common;
using Evletia.NokiaAPI.Phonebook;
using Evletia.SerialComm.Framework;
using Evletia.SerialComm.Framework.Interfaces;
using Evletia.SerialComm.Framework.Phonebook;
using Evletia.SerialComm.Framework.SMS;
using Evletia.SerialComm.IO;

namespace Evletia.NokiaAPI.SMS {
	/// <summary>
	/// API module supporting all text message operations on the mobile device. Allows users to send save 
	/// and retrieve text messages and also allows programs to be alerted when the phone receives an incoming
	/// text message.
	/// </summary>
	public class SMSModule : ApiModuleBase, ISMSModule {
    /// <summary>
    /// Cleared after a successful delete; nothing shown here fills it.
    /// </summary>
    private ArrayList messageCache;
    private Regex incomingSMSRegex;

    private bool incomingSMSEventsEnabled = false;
    private ReceivedDataHandler receivedDataHandler;
    private bool writeIncomingSMSEventsToPhone = true;

    private Hashtable phonebook;
    private DateTime lastPhonebookRefresh = DateTime.MinValue;

    private event NewSMSHandler OnNewSMSEvent;

    /// <summary>
    /// Initializes the <see cref="SMSModule"/> with an <see cref="ISerialIO"/> object which is responsible 
    /// for communications with the serial port and see also type <see cref="ApiModuleBase"/>
    /// </summary>
    /// <param name="iSerialIO">The <see cref="ISerialIO"/> object that is responsible for communications with the serial port.</param>
    public SMSModule(ISerialIO iSerialIO) : base(iSerialIO) {
      // Captures the hex PDU on the line that follows an unsolicited "+CMT:" header.
      incomingSMSRegex = new Regex("\\+CMT: [\\d+,]+\\r\\n([0-9,A-F]+)", RegexOptions.IgnoreCase);
      receivedDataHandler = new ReceivedDataHandler(OnSerialReceive);
    }

    #region ISMSModule Members

    /// <summary>
    /// See parent interface <see cref="ISMSModule.OnIncomingSMS"/> for details
    /// </summary>
    public event NewSMSHandler OnIncomingSMS {
      // Synchronized so handlers can be added or removed from other threads than the serial
      // receive thread.
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
      add{OnNewSMSEvent += value;}
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
      remove{OnNewSMSEvent -= value;}
    }

    /// <summary>
    /// See parent interface <see cref="ISMSModule.PreferredMemoryStorage"/> for details
    /// </summary>
    public PreferredMemoryStorage PreferredMemoryStorage {
      get {return GetPreferredMemoryStorage();}
      set {SetPreferredMemoryStorage(value);}
    }
    /// <summary>
    /// See parent interface <see cref="ISMSModule.WriteIncomingSMSEventsToPhone"/> for details
    /// </summary>
    public bool WriteIncomingSMSEventsToPhone {
      get {return writeIncomingSMSEventsToPhone;}
      set {writeIncomingSMSEventsToPhone = value;}
    }

    /// <summary>
    /// See parent interface <see cref="ISMSModule.IncomingSMSEventsEnabled"/> for details
    /// </summary>
    public bool IncomingSMSEventsEnabled {
      get {return incomingSMSEventsEnabled;}
      set {
        // Does nothing when the value is unchanged, so the receive handler is never attached
        // twice.
        if(value != incomingSMSEventsEnabled) {
          string sendCommand;
          if(value)
            sendCommand = "AT+CNMI=1,2\r\n";
          else
            sendCommand = "AT+CNMI=0,0\r\n";

          string response = SendCommand(sendCommand);
          if(Util.CheckResponseOK(ref response)){
            // The flag and the handler only change after the phone confirms, so a failure leaves
            // the previous state intact.
            incomingSMSEventsEnabled = value;
            if(incomingSMSEventsEnabled)
              iSerialIO.OnReceive += receivedDataHandler;
            else
              iSerialIO.OnReceive -= receivedDataHandler;
          }
          else{
            throw new CommandFailedException(sendCommand);
          }
        }
      }
    }

    /// <summary>
    /// See parent interface <see cref="ISMSModule.SendMessage"/> for details
    /// </summary>
    public bool SendMessage(PDUSubmit msg) {
      string pdu = SMSConvert.EncodeTextMessageData(msg);
      // The length counts octets without the leading SMSC byte; a 40 character hex PDU gives 40 /
      // 2 - 1 = 19.
      int pduDataLength = pdu.Length / 2 - 1; // minus one for SMSC lookup
      return StoreOrSendMessage("AT+CMGS=" + pduDataLength + "\r\n", pdu);
    }

    /// <summary>
    /// See parent interface <see cref="ISMSModule.WriteMessageToMemory(PDUSubmit, Evletia.SerialComm.Framework.WriteToMemoryOptions)"/> for details
    /// </summary>
    public bool WriteMessageToMemory(PDUSubmit msg, WriteToMemoryOptions wmo) {
      // Only DEVICE_INBOX or DEVICE_OUTBOX are accepted for this overload; the SMSMessage overload
      // takes the opposite pair.
      if(wmo == WriteToMemoryOptions.PHONE || wmo == WriteToMemoryOptions.SIM)
        throw new ArgumentException("Incorrect memory store", "WriteToMemoryOptions wmo");
      string rawPDU = SMSConvert.EncodeTextMessageData(msg);
      return WriteMessageToMemory(rawPDU, wmo);
    }

    /// <summary>
    /// See parent interface <see cref="ISMSModule.WriteMessageToMemory(SMSMessage, Evletia.SerialComm.Framework.WriteToMemoryOptions)"/> for details
    /// </summary>
    public bool WriteMessageToMemory(SMSMessage msg, WriteToMemoryOptions wmo){
      if(wmo == WriteToMemoryOptions.DEVICE_INBOX || wmo == WriteToMemoryOptions.DEVICE_OUTBOX)
        throw new ArgumentException("Incorrect memory store", "WriteToMemoryOptions wmo");
      // A message that is not valid is re-encoded so that RawPDUData holds a usable PDU before it
      // is written.
      if(!msg.IsValid)
        msg = SMSConvert.ReEncodeSMSMessage(msg);
      return WriteMessageToMemory(msg.RawPDUData, wmo);
    }
    private bool WriteMessageToMemory(string rawPDUData, WriteToMemoryOptions wmo){
      int tpdLength = SMSUtil.CalculateTPDLength(rawPDUData);
      return StoreOrSendMessage("AT+CMGW=" + tpdLength + "," + ((int) wmo).ToString() + "\r\n", rawPDUData);
    }

    /// <summary>
    /// See parent interface <see cref="ISMSModule.SendStoredMessage"/> for details
    /// </summary>
    public bool SendStoredMessage(int msgNum) {
      string response = SendCommand("AT+CMSS=" + msgNum.ToString() + "\r\n");
      return Util.CheckResponseOK(ref response);
    }

    /// <summary>
    /// See parent interface <see cref="ISMSModule.SendStoredMessage"/> for details
    /// </summary>
    public bool SendStoredMessage(int msgNum, string toNumber) {
      // A number starting with "+" is sent as international, any other format as local.
      int numberType = (int) (toNumber.StartsWith("+") ? NumberType.International : NumberType.Local);
      string response = SendCommand("AT+CMSS=" + msgNum.ToString() + ",\"" + toNumber + "\"," + numberType + "\r\n");
      return Util.CheckResponseOK(ref response);
    }

    /// <summary>
    /// See parent interface <see cref="ISMSModule.ReadMessage"/> for details
    /// </summary>
    public SMSMessage ReadMessage(int msgNum) {
      string command = "AT+CMGR=" + msgNum + "\r\n";
      string response = SendCommand(command);
      
      if(!Util.CheckResponseOK(ref response))
        throw new CommandFailedException(command);

      // Group 1 is the status and group 3 the hex PDU; a decode that throws ArgumentException
      // falls through to the exception below.
      Regex regex = new Regex("\\+CMGR: (\\d+),,(\\d+)\\r\\n([A-F,0-9]+)");
      Match match = regex.Match(response);
      if(match.Success) {
        try{
          PDUDeliver pdu = new PDUDeliver(match.Result("$3"), -1, Int32.Parse(match.Result("$1")));
          SMSMessage msg = SMSConvert.DecodePDUData(pdu);
          msg.SenderName = CheckPhonebookEntries(msg.SenderNumber);
          return msg;
        }
        catch(ArgumentException){}
      }
      throw new CommandFailedException("Unable to match data: " + response);
    }

    /// <summary>
    /// See parent interface <see cref="ISMSModule.ReadAllMessages"/> for details
    /// </summary>
    public ArrayList ReadAllMessages() {
      ArrayList retval = new ArrayList();

      // make copy of preferred messaging storage and temporarily change it 
      // so we can read multiple memory locations
      PreferredMemoryStorage oldStorage = PreferredMemoryStorage;
      PreferredMemoryStorage tempStorage = oldStorage.Clone();

      tempStorage.Inbox = SMSMemoryStore.DEVICE_INBOX;
      // The storage is switched before each read because AT+CMGL lists the store currently
      // selected for reading.
      PreferredMemoryStorage = tempStorage;
      retval = ReadMessagesFromMemory(SMSMemoryStore.DEVICE_INBOX);

      tempStorage.Inbox = SMSMemoryStore.DEVICE_OUTBOX;
      PreferredMemoryStorage = tempStorage;

      retval.AddRange(ReadMessagesFromMemory(SMSMemoryStore.DEVICE_OUTBOX));

      // revert to old selection
      PreferredMemoryStorage = oldStorage;
      return retval;
    }
    /// <summary>
    /// See parent interface <see cref="ISMSModule.DeleteMessage"/> for details
    /// </summary>
    public bool DeleteMessage(int msgNum) {
      string response = SendCommand("AT+CMGD=" + msgNum + "\r\n");
      bool retval = Util.CheckResponseOK(ref response);
      if(retval)
        // release the messageCache object for resync at next message read
        messageCache = null;
      return retval;
    }
    /// <summary>
    /// See parent interface <see cref="ISMSModule.SelectActiveMessageStore"/> for details
    /// </summary>
    public bool SelectActiveMessageStore(MemoryStore ms){
      string response = SendCommand("AT+CPMS=\"" + FrameworkUtil.MemoryStoreToString(ms) + "\"\r\n");
      return Util.CheckResponseOK(ref response);
    }
    #endregion

    private void OnSerialReceive(object sender, ReceivedDataEventArgs e){
      MatchCollection matches = incomingSMSRegex.Matches(e.ReceivedData);
      foreach(Match match in matches){
        PDUDeliver pdu = new PDUDeliver(match.Result("$1"), -1, -1);
        SMSMessage msg = SMSConvert.DecodePDUData(pdu);
        // Incoming messages are copied to the SIM before handlers run, so a failed write delays
        // the event for that message.
        if(writeIncomingSMSEventsToPhone)
          WriteMessageToMemory(msg, WriteToMemoryOptions.SIM);
        NewSMSHandler handlers = OnNewSMSEvent;
        if(handlers != null)
          handlers(this, msg);
      }
    }
    private bool StoreOrSendMessage(string cmd, string pdu){
      // Holds the port for all three commands, so that no other command reaches the phone
      // between the prompt and the PDU.
      lock(iSerialIO) {
        // Switches to PDU mode before any write or send, because the payload passed here is a hex
        // PDU.
        string response = SendCommand("AT+CMGF=0\r\n");
        bool retval = Util.CheckResponseOK(ref response);
      
        if(retval) {
          // Waits for the ">" prompt or an error; the PDU is only sent after the prompt, and the
          // method returns false if the command gets no prompt.
          response = SendCommand(cmd, new string[]{">", "ERROR\r\n"});
          retval = response.EndsWith(">");
          if(retval){
            // Ctrl+Z ends the PDU and tells the phone to process it.
            response = SendCommand(pdu + CTRL.Z);
            retval = Util.CheckResponseOK(ref response);
          }
        }
        return retval;
      }
    }
    private string CheckPhonebookEntries(string number){
      // The address book is reloaded at most once every five minutes; the MinValue start forces a
      // load on first use.
      if(lastPhonebookRefresh < DateTime.Now.Subtract(new TimeSpan(0, 0, 5, 0, 0))){
        // A new PhonebookModule opens the shared connection again on construction.
        PhonebookModule phonebook = new PhonebookModule(iSerialIO);
        this.phonebook = phonebook.GetAddressBook();
        this.lastPhonebookRefresh = DateTime.Now;
      }
      return phonebook.Contains(number) ?
             ((PhonebookEntry) phonebook[number]).Name : null;
    }
    private PreferredMemoryStorage GetPreferredMemoryStorage() {
      string command = "AT+CPMS?\r\n";
      string response = SendCommand(command);
      // Needs three quoted store names each followed by counts, matching the read, write and
      // receive storage order.
      Regex regex = new Regex("\\+CPMS: \\\"(\\w+)\\\"[\\d,]+\\\"(\\w+)\\\"[\\d,]+\\\"(\\w+)\\\"[\\d,]+");
      
      if(Util.CheckResponseOK(ref response)){
        Match match = regex.Match(response);
        if(match.Success) {
          PreferredMemoryStorage pms = new PreferredMemoryStorage();
          pms.Inbox = FrameworkUtil.StringToSMSMemoryStore(match.Result("$1"));
          pms.Outbox = FrameworkUtil.StringToSMSMemoryStore(match.Result("$2"));
          pms.Incoming = FrameworkUtil.StringToSMSMemoryStore(match.Result("$3"));
          return pms;
        }
      }
      throw new CommandFailedException(command, response);
    }
    private void SetPreferredMemoryStorage(PreferredMemoryStorage preferredMemoryStorage) {
      // The order inbox, outbox, incoming must match the order read back in
      // GetPreferredMemoryStorage.
      string command = 
        string.Format("AT+CPMS=\"{0}\",\"{1}\",\"{2}\"",
          FrameworkUtil.SMSMemoryStoreToString(preferredMemoryStorage.Inbox), 
          FrameworkUtil.SMSMemoryStoreToString(preferredMemoryStorage.Outbox), 
          FrameworkUtil.SMSMemoryStoreToString(preferredMemoryStorage.Incoming)) + "\r\n";

      string response = SendCommand(command);
      if(!Util.CheckResponseOK(ref response))
        throw new CommandFailedException(command, response);
    }

    private ArrayList ReadMessagesFromMemory(SMSMemoryStore memoryStore){
      ArrayList retval = new ArrayList();
      // Status 4 lists every message in the current store, read or unread, sent or unsent.
      string response = SendCommand("AT+CMGL=4\r\n");
      if(!Util.CheckResponseOK(ref response))
        return retval;

      Regex regex = new Regex("\\+CMGL: (\\d+),(\\d+),,(\\d+)\\r\\n([A-F,0-9]+)");
      MatchCollection matches = regex.Matches(response);
      if(matches.Count > 0) {
        foreach(Match match in matches) {
          PDUDeliver pdu;
          try{
            // A PDU rejected with ArgumentException is skipped so one bad message does not stop
            // the listing.
            pdu = new PDUDeliver(match.Result("$4"), Int32.Parse(match.Result("$2")), Int32.Parse(match.Result("$1")));
          }
          catch(ArgumentException){
            continue;
          }
          SMSMessage msg = SMSConvert.DecodePDUData(pdu);
          msg.SenderName = CheckPhonebookEntries(msg.SenderNumber);
          msg.MessageMemoryStore = memoryStore;
          retval.Add(msg);
          Thread.Sleep(0); // if this isn't done the serial buffer becomes misaligned due to mismatch of thread safety @ high loads
        }
      }
      return retval;
    }
  }
}
