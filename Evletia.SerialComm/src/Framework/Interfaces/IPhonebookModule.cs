using System.Collections;
using Evletia.SerialComm.Framework.Phonebook;

namespace Evletia.SerialComm.Framework.Interfaces
{
    /// <summary>
    /// Reads and changes the phone's address book.
    /// </summary>
    public interface IPhonebookModule
    {
        /// <summary>
        /// Gets or sets the memory that phonebook entries are kept in.
        /// </summary>
        MemoryStore CurrentPhonebookMemoryStore { get; set; }

        /// <summary>
        /// Adds an entry at the first free index.
        /// </summary>
        bool AddPhonebookEntry(PhonebookEntry p);

        /// <summary>
        /// Overwrites the entry at the entry's index.
        /// </summary>
        bool EditPhonebookEntry(PhonebookEntry p);

        /// <summary>
        /// Clears the entry at the given index.
        /// </summary>
        bool RemovePhonebookEntry(int index);

        /// <summary>
        /// Reads the entry at the given index.
        /// </summary>
        PhonebookEntry ReadPhonebookEntry(int entry);

        /// <summary>
        /// Reads every entry, keyed by number.
        /// </summary>
        Hashtable GetAddressBook();
    }
}
