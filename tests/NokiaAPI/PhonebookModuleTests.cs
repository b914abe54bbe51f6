using System.Collections;
using Evletia.NokiaAPI.Phonebook;
using Evletia.SerialComm.Framework;
using Evletia.SerialComm.Framework.Interfaces;
using Evletia.SerialComm.Framework.Phonebook;
using Evletia.SerialComm.IO;
using Xunit;

namespace Evletia.Tests.NokiaAPI
{
    [Collection("Phone")]
    public class PhonebookModuleTests
    {
        private IPhonebookModule phonebook;

        public PhonebookModuleTests(PhoneFixture phone)
        {
            phonebook = phone.Api.Phonebook;
        }

        [Fact]
        public void EntriesAreAddedEditedReadAndRemoved()
        {
            phonebook.CurrentPhonebookMemoryStore = MemoryStore.Phonebook_ME;
            Assert.Equal(MemoryStore.Phonebook_ME, phonebook.CurrentPhonebookMemoryStore);

            // Index 0 leaves the place to the phone, which takes the first free one, so in the
            // empty ME book Anna is expected at 1 and Bo at 2.
            Assert.True(phonebook.AddPhonebookEntry(new PhonebookEntry(0, "+4544444444", NumberType.International, "Anna")));
            Assert.True(phonebook.AddPhonebookEntry(new PhonebookEntry(0, "55555555", NumberType.Local, "Bo")));
            PhonebookEntry bo = phonebook.ReadPhonebookEntry(2);
            Assert.Equal("55555555", bo.Number);
            Assert.Equal(NumberType.Local, bo.NumberType);
            Assert.Equal("Bo", bo.Name);

            Assert.True(phonebook.EditPhonebookEntry(new PhonebookEntry(2, "55555555", NumberType.Local, "Bo Berg")));
            // A second entry with Anna's number: the address book keeps the first.
            Assert.True(phonebook.AddPhonebookEntry(new PhonebookEntry(0, "+4544444444", NumberType.International, "Anna Home")));
            Hashtable book = phonebook.GetAddressBook();
            Assert.Equal(2, book.Count);
            Assert.Equal("Bo Berg", ((PhonebookEntry)book["55555555"]).Name);
            // Index 1 shows which of the two entries with the same number the address book kept.
            Assert.Equal(1, ((PhonebookEntry)book["+4544444444"]).Index);
            // Entry 3, the second one with Anna's number, is removed so only entries 1 and 2
            // remain.
            Assert.True(phonebook.RemovePhonebookEntry(3));

            Assert.True(phonebook.RemovePhonebookEntry(1));
            // Reading a place that is now empty gives null rather than an exception.
            Assert.Null(phonebook.ReadPhonebookEntry(1));
            Assert.Single(phonebook.GetAddressBook());

            phonebook.CurrentPhonebookMemoryStore = MemoryStore.Phonebook_SM;
            Assert.Null(phonebook.ReadPhonebookEntry(2));
        }

        [Fact]
        public void MemoryStoresAreListedAndChecked()
        {
            // The cast reaches members that the IPhonebookModule interface does not offer.
            PhonebookModule module = (PhonebookModule)phonebook;
            ArrayList stores = module.GetSupportedMemoryStores();
            Assert.Equal(2, stores.Count);
            Assert.True(module.IsMemoryStoreSupported(MemoryStore.Phonebook_ME));
            Assert.False(module.IsMemoryStoreSupported(MemoryStore.OwnBusinessCard));
            Assert.Throws<CommandFailedException>(() => phonebook.CurrentPhonebookMemoryStore = MemoryStore.OwnBusinessCard);
            Assert.Equal(MemoryStore.Phonebook_SM, phonebook.CurrentPhonebookMemoryStore);
        }
    }
}
