namespace Evletia.SerialComm.Framework.Interfaces
{
    /// <summary>
    /// Reads the phone's identity, signal and battery values.
    /// </summary>
    public interface IPhoneSettingsModule
    {
        /// <summary>
        /// Restores the phone's stored profile.
        /// </summary>
        bool RestoreStoredProfile();

        /// <summary>
        /// Gets the signal quality.
        /// </summary>
        double GetSignalQuality();

        /// <summary>
        /// Gets the battery charge.
        /// </summary>
        double GetBatteryCharge();

        /// <summary>
        /// Gets the manufacturer.
        /// </summary>
        string GetManufacturerIdentification();

        /// <summary>
        /// Gets the model.
        /// </summary>
        string GetModelIdentification();

        /// <summary>
        /// Gets the firmware version.
        /// </summary>
        string GetFirmwareVersion();

        /// <summary>
        /// Gets the serial number.
        /// </summary>
        string GetEquipmentSerialNumber();
    }
}
