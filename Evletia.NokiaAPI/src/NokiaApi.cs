using Evletia.NokiaAPI.Phonebook;
using Evletia.NokiaAPI.PhoneSettings;
using Evletia.NokiaAPI.SMS;
using Evletia.SerialComm.Framework.Interfaces;
using Evletia.SerialComm.IO;

namespace Evletia.NokiaAPI {
	/// <summary>
	/// Entry point that opens one serial connection and hands it to each module, created lazily on
	/// first access.
	/// </summary>
	public class NokiaApi : IMobilePhoneAPI {
		private ISerialIO iSerialIO;
		private SMSModule smsModule;
    private PhonebookModule phonebookModule;
    private PhoneSettingsModule phoneSettingsModule;
    
    /// <summary>
    /// Constructer for the NokiaApi, to instantiate a new api instance you must specify the comport and baud rate to use
    /// </summary>
    /// <param name="comPort">the com port to open</param>
    /// <param name="baudRate">the baud rate to open the port at</param>
    public NokiaApi(string comPort, uint baudRate){
      Initialise(comPort, baudRate);
    }
    /// <summary>
    /// Constructer for the NokiaApi, to instantiate a new api instance you must specify the comport to use
    /// </summary>
    /// <param name="comPort">the com port to open</param>
    public NokiaApi(string comPort){
      // A baud rate of 0 means the service's default connection settings.
      Initialise(comPort, 0);
    }
    /// <summary>
    /// See parent interface <see cref="IMobilePhoneAPI.SerialIO"/> for usage
    /// </summary>
    public ISerialIO SerialIO{
      get{return iSerialIO;}
    }
    /// <summary>
    /// See parent interface <see cref="IMobilePhoneAPI.SMS"/> for usage
    /// </summary>
    public ISMSModule SMS{
      get{return GetSMSModule();}
    }
    /// <summary>
    /// See parent interface <see cref="IMobilePhoneAPI.Phonebook"/> for usage
    /// </summary>
    public IPhonebookModule Phonebook{
      get{return GetPhonebookModule();}
    }
    /// <summary>
    /// See parent interface <see cref="IMobilePhoneAPI.PhoneSettings"/> for usage
    /// </summary>
    public IPhoneSettingsModule PhoneSettings{
      get{return GetPhoneSettingsModule();}
    }
    private void Initialise(string comPort, uint baudRate) {
      if(baudRate == 0)
        iSerialIO = SerialIOService.Instance.GetSerialConnection(comPort);
      else
        iSerialIO = SerialIOService.Instance.GetSerialConnection(comPort, baudRate);

      // A 100 millisecond pause is applied between commands on this connection.
      iSerialIO.CommandPauseInterval = 100;
      iSerialIO.Open();
      // Echo is turned off so responses hold only the phone's reply and the end-token checks still
      // match.
      iSerialIO.SendCommand("ATE0\r\n");
    }
    private ISMSModule GetSMSModule(){
      if(smsModule == null)
          smsModule = new SMSModule(iSerialIO);
      return smsModule;
    }
    private IPhonebookModule GetPhonebookModule(){
      if(phonebookModule == null)
        phonebookModule = new PhonebookModule(iSerialIO);
      return phonebookModule;
    }
    private IPhoneSettingsModule GetPhoneSettingsModule() {
      if(phoneSettingsModule == null)
        phoneSettingsModule = new PhoneSettingsModule(iSerialIO);
      return phoneSettingsModule;
    }
	}
}
