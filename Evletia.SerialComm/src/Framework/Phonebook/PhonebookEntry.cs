namespace Evletia.SerialComm.Framework.Phonebook
{
    /// <summary>
    /// One entry of the phone's address book.
    /// </summary>
    public class PhonebookEntry
    {
        private int index;
        private string number;
        private NumberType numberType;
        private string name;

        /// <summary>
        /// Initialises a new instance of the <see cref="PhonebookEntry"/> class.
        /// </summary>
        /// <param name="index">The entry's index in the phonebook memory</param>
        /// <param name="number">The telephone number</param>
        /// <param name="numberType">The number's type</param>
        /// <param name="name">The name for the number</param>
        public PhonebookEntry(int index, string number, NumberType numberType, string name)
        {
            this.index = index;
            this.number = number;
            this.numberType = numberType;
            this.name = name;
        }

        /// <summary>
        /// Gets the entry's index in the phonebook memory.
        /// </summary>
        public int Index
        {
            get { return index; }
        }

        /// <summary>
        /// Gets the telephone number.
        /// </summary>
        public string Number
        {
            get { return number; }
        }

        /// <summary>
        /// Gets the number's type.
        /// </summary>
        public NumberType NumberType
        {
            get { return numberType; }
        }

        /// <summary>
        /// Gets the name for the number.
        /// </summary>
        public string Name
        {
            get { return name; }
        }
    }
}
