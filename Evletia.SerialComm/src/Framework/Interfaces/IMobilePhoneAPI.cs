namespace Evletia.SerialComm.Framework.Interfaces
{
    /// <summary>
    /// A mobile phone on a serial connection, with its SMS, phonebook and settings modules.
    /// </summary>
    public interface IMobilePhoneAPI
    {
        /// <summary>
        /// The serial connection to the phone.
        /// </summary>
        ISerialIO SerialIO { get; }

        /// <summary>
        /// Text message operations.
        /// </summary>
        ISMSModule SMS { get; }

        /// <summary>
        /// Address book operations.
        /// </summary>
        IPhonebookModule Phonebook { get; }

        /// <summary>
        /// Device identity, signal and battery values.
        /// </summary>
        IPhoneSettingsModule PhoneSettings { get; }
    }
}
