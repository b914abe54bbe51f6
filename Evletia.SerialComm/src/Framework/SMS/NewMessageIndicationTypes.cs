/*
 * Enumerations for the fields of an SMS PDU. Most are one bit or a small group of bits, read and
 * written through the masks and shifts in PDUTypeBase and its subclasses. DataCodingScheme and
 * ProtocolIdentifier instead take a whole byte, which PDUDeliver and PDUSubmit cast from the raw
 * PDU.
 */
namespace Evletia.SerialComm.Framework.SMS
{
    /// <summary>
    /// The SetData methods cast the raw byte straight to this enum, so it can hold values that have
    /// no name here.
    /// </summary>
    public enum DataCodingScheme: byte
    {
        DefaultAlphabet_7bit = 0x00,
        Class0_Alert         = 0xF0,
        Class1_ME_specific   = 0xF1,
        Class2_SIM_specific  = 0xF2,
        Class3_TE_specific   = 0xF3,
    };

    /// <summary>
    /// Read from the low two bits of the PDU type byte. PDUDeliver and PDUSubmit throw if this
    /// field does not match the type they parse.
    /// </summary>
    public enum MessageTypeIndicator: byte
    {
        Deliver    = 0x00,     
        Submit     = 0x01,     
        Status     = 0x02,     
        Reserved   = 0x03      
    };

    public enum MessagesToSend: byte
    {
        MessageWaiting   = 0x00,      
        NoneWaiting      = 0x01   
    };

    public enum ProtocolIdentifier: byte
    {
        Message         = 0x00,
        Telex           = 0x01,
        Group3Telex     = 0x02,
        Group4Telex     = 0x03,
    };

    public enum RejectDuplicate: byte
    {
        Accept  = 0x00,
        Reject  = 0x01  
    };

    public enum ReplyPath: byte
    {
        ReplyPathSet    = 0x00,
        ReplyPathNotSet = 0x01
    };

    public enum StatusReportIndication: byte
    {
        NotReturned = 0x00,
        Returned    = 0x01
    };

    public enum StatusReportRequest: byte
    {
        NotRequested    = 0x00,
        Requested       = 0x01
    };

    public enum UserDataHeaderIndicator: byte
    {
        ContainsShortMessage    = 0x00,
        ContainsHeaderAndMessage= 0x01
    };

    /// <summary>
    /// Read from bits 3 and 4 of the PDU type byte. PDUSubmit.SetData uses it to size the validity
    /// period: none for NotPresent, 1 byte for Relative, and 7 otherwise.
    /// </summary>
    public enum ValidityPeriodFormat: byte
    {
        NotPresent  = 0x00,
        Reserved    = 0x01,
        Relative    = 0x02,
        Absolute    = 0x03
    };
}
