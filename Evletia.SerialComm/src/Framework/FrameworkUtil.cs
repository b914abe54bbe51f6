namespace Evletia.SerialComm.Framework
{
	/// <summary>
	/// Utility Class for the Evletia.SerialComm.Framework namespace. Includes items such as data conversion.
	/// </summary>
	public class FrameworkUtil
	{
		/// <summary>
		/// Converts the string representation of <see cref="SMSMemoryStore"/> type to its 
		/// <see cref="SMSMemoryStore"/> equivalent. 
		/// </summary>
		/// <param name="msString">The string reference to convert</param>
		/// <returns>The <see cref="SMSMemoryStore"/> equivalent of the string reference</returns>
		public static SMSMemoryStore StringToSMSMemoryStore(string msString)
		{
			// The cast only keeps its meaning while each SMSMemoryStore member has the same
			// underlying value as the MemoryStore member it stands for.
			return (SMSMemoryStore)FrameworkUtil.StringToMemoryStore(msString);
		}

		/// <summary>
		/// Converts the string representation of <see cref="MemoryStore"/> type to its 
		/// <see cref="MemoryStore"/> equivalent. 
		/// </summary>
		/// <param name="msString">The string reference to convert</param>
		/// <returns>The <see cref="MemoryStore"/> equivalent of the string reference</returns>
		public static MemoryStore StringToMemoryStore(string msString)
		{
			// The two-letter codes are matched exactly, so lower case, padding or a null string is
			// not recognised and falls through to the default below.
			switch (msString)
			{
				case "DC":
					return MemoryStore.DialedCallsList_ME;
				case "EN":
					return MemoryStore.EmergencyNumber;
				case "FD":
					return MemoryStore.FixedDialingNumberPhonebook_SM;
				case "MC":
					return MemoryStore.MissedCallsList_ME;
				case "ME":
					return MemoryStore.Phonebook_ME;
				case "ON":
					return MemoryStore.OwnNumbersList_SM;
				case "OW":
					return MemoryStore.OwnTelephoneNumbers;
				case "RC":
					return MemoryStore.ReceivedCallsList_ME;
				case "SM":
					return MemoryStore.Phonebook_SM;
				case "TA":
					return MemoryStore.Phonebook_TA;
				case "MD":
					return MemoryStore.LastNumberRedialMemory;
				case "LD":
					return MemoryStore.LastDialingPhonebook_SM;
				case "MT":
					return MemoryStore.CombinedPhonebook_ME_SM;
				case "MV":
					return MemoryStore.VoiceActivatedDialingList_ME;
				case "HP":
					return MemoryStore.HierarchicalPhonebook;
				case "BC":
					return MemoryStore.OwnBusinessCard;
			}

			// Any code not listed maps to Phonebook_SM, so an unknown code can't be told apart
			// from a real "SM" reply.
			return MemoryStore.Phonebook_SM;
		}


		/// <summary>
		/// Converts the <see cref="SMSMemoryStore"/> type to its <see cref="string"/>.
		/// </summary>
		/// <param name="ms">The <see cref="SMSMemoryStore"/> reference to convert</param>
		/// <returns>A <see cref="string"/> representation of the specified <see cref="SMSMemoryStore"/></returns>
		public static string SMSMemoryStoreToString(SMSMemoryStore ms)
		{
			// Goes through the MemoryStore switch, so an SMSMemoryStore value with no matching
			// MemoryStore member comes back as "SM".
			return FrameworkUtil.MemoryStoreToString((MemoryStore)ms);
		} 

		/// <summary>
		/// Converts the <see cref="MemoryStore"/> type to its <see cref="string"/>.
		/// </summary>
		/// <param name="ms">The <see cref="MemoryStore"/> reference to convert</param>
		/// <returns>A <see cref="string"/> representation of the specified <see cref="MemoryStore"/></returns>
		public static string MemoryStoreToString(MemoryStore ms)
		{
			// Each case here must stay the exact inverse of StringToMemoryStore, or a store
			// converted to text and back will change.
			switch(ms)
			{
				case MemoryStore.DialedCallsList_ME:
					return "DC";
				case MemoryStore.EmergencyNumber:
					return "EN";
				case MemoryStore.FixedDialingNumberPhonebook_SM:
					return "FD";
				case MemoryStore.MissedCallsList_ME:
					return "MC";
				case MemoryStore.Phonebook_ME:
					return "ME";
				case MemoryStore.OwnNumbersList_SM:
					return "ON";
				case MemoryStore.OwnTelephoneNumbers:
					return "OW";
				case MemoryStore.ReceivedCallsList_ME:
					return "RC";
				case MemoryStore.Phonebook_SM:
					return "SM";
				case MemoryStore.Phonebook_TA:
					return "TA";
				case MemoryStore.LastNumberRedialMemory:
					return "MD";
				case MemoryStore.LastDialingPhonebook_SM:
					return "LD";
				case MemoryStore.CombinedPhonebook_ME_SM:
					return "MT";
				case MemoryStore.VoiceActivatedDialingList_ME:
					return "MV";
				case MemoryStore.HierarchicalPhonebook:
					return "HP";
				case MemoryStore.OwnBusinessCard:
					return "BC";
				// Unlisted values give "SM", the same fallback StringToMemoryStore uses.
				default:
					return "SM";
			}
		}
	}
}
