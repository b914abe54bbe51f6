using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Evletia.NokiaAPI.Common;
using Evletia.SerialComm.Framework.Interfaces;
using Evletia.SerialComm.IO;

namespace Evletia.NokiaAPI.PhoneSettings {
	/// <summary>
	/// Reads device identity, signal and battery values; every call is one command and the values
	/// come straight from the phone's reply.
	/// </summary>
	public class PhoneSettingsModule : ApiModuleBase, IPhoneSettingsModule {
    private NumberFormatInfo numberFormatInfo = new NumberFormatInfo();

    /// <summary>
    /// Initializes the <see cref="PhoneSettingsModule"/> with an <see cref="ISerialIO"/> object which is responsible 
    /// for communications with the serial port and see also type <see cref="ApiModuleBase"/>
    /// </summary>
    /// <param name="iSerialIO">The <see cref="ISerialIO"/> object that is responsible for communications with the serial port.</param>
		public PhoneSettingsModule(ISerialIO iSerialIO) : base(iSerialIO) {
			// A fixed "." separator keeps parsing independent of the current culture.
			numberFormatInfo.NumberDecimalSeparator = ".";
		}

		/// <summary>
		/// A method that supports simplished extraction of a result from the result text
		/// block.
		/// </summary>
		private string GetStringValue(string command, string pattern, string resultReplace){
			string response = SendCommand(command);
			if(Util.CheckResponseOK(ref response)){
				Regex regex = new Regex(pattern);
				Match match = regex.Match(response);
				if(match.Success)
					return match.Result(resultReplace);
			}
			// Thrown both when the phone does not answer OK and when the pattern finds nothing.
			throw new CommandFailedException(command);
		}
		/// <summary>
		/// A method that supports simplished extraction of a double result from the result text
		/// block.
		/// </summary>
		private double GetDoubleValue(string command, string pattern, string resultReplace){
			string response = SendCommand(command);
			
			if(Util.CheckResponseOK(ref response)){
				Regex regex = new Regex(pattern);
				Match match = regex.Match(response);
				if(match.Success){
					double retval;
					// Commas are turned into dots before parsing, so "15,99" parses as 15.99
					// rather than failing.
					if(Double.TryParse(match.Result(resultReplace).Replace(",", "."), NumberStyles.Number, numberFormatInfo, out retval))
						return retval;
				}
			}
			throw new CommandFailedException(command);
		}
		private bool GetBoolValue(string command){
			string response = SendCommand(command);
			
			if(Util.CheckResponseOK(ref response)){
				return true;
			}
			return false;
		}

    /// <summary>
    /// See parent interface <see cref="IPhoneSettingsModule.RestoreStoredProfile"/> for details
    /// </summary>
    public bool RestoreStoredProfile(){
      return GetBoolValue("ATZ\r\n");
    }

    /// <summary>
    /// See parent interface <see cref="IPhoneSettingsModule.GetSignalQuality"/> for details
    /// </summary>
    public double GetSignalQuality(){
	    // The reply pair such as "15,99" is read as one decimal number 15.99, so the integer part
	    // and fraction part are two separate values from the phone.
	    return GetDoubleValue("AT+CSQ\r\n", "(\\d+,\\d+)", "$1");
    }

    /// <summary>
    /// See parent interface <see cref="IPhoneSettingsModule.GetManufacturerIdentification"/> for details
    /// </summary>
    public string GetManufacturerIdentification(){
      // The match is the first run of word characters and spaces ending a line.
      return GetStringValue("AT+CGMI\r\n", "([\\w ]+)\\r\\n", "$1");
    }

    /// <summary>
    /// See parent interface <see cref="IPhoneSettingsModule.GetFirmwareVersion"/> for details
    /// </summary>
    public string GetFirmwareVersion(){
      return GetStringValue("AT+CGMR\r\n", "([\\w\\. ]+)\\r\\n", "$1");
    }

    /// <summary>
    /// See parent interface <see cref="IPhoneSettingsModule.GetBatteryCharge"/> for details
    /// </summary>
    public double GetBatteryCharge(){
      // The reply pair is the charger status and the charge in percent: "0,80" gives 80.
      return GetDoubleValue("AT+CBC\r\n", "\\d+,(\\d+)", "$1");
    }

    /// <summary>
    /// See parent interface <see cref="IPhoneSettingsModule.GetEquipmentSerialNumber"/> for details
    /// </summary>
    public string GetEquipmentSerialNumber(){
      // Only a line made purely of digits is accepted as the serial number.
      return GetStringValue("AT+CGSN\r\n", "(\\d+)\\r\\n", "$1");
    }

    /// <summary>
    /// See parent interface <see cref="IPhoneSettingsModule.GetModelIdentification"/> for details
    /// </summary>
    public string GetModelIdentification(){
      return GetStringValue("AT+CGMM\r\n", "([\\w ]+)\\r\\n", "$1");
    }
	}
}
