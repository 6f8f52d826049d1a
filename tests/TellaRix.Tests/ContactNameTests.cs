/*
 * Checks the names that GARSARALocalClient derives from the GARSARAMember in its MemberObject: the
 * Username key, the DisplayName and the combined DisplayString.
 */
using TellaRix.GARSARASvc;
using TellaRix.HelperClasses;
using Xunit;

namespace TellaRix.Tests
{
    /// <summary>
    /// The names that the contact list and the chat lines show.
    /// </summary>
    public class ContactNameTests
    {
        private static GARSARALocalClient Contact(string username, string displayName, string status)
        {
            return new GARSARALocalClient
                {
                    MemberObject = new GARSARAMember { Username = username, DisplayName = displayName, DisplayStatus = status }
                };
        }

        [Fact]
        public void UsernameIsTrimmedAndLowerCased()
        {
            // Spaces around the username are dropped and it is lower-cased, so " User1 " becomes
            // "user1".
            Assert.Equal("user1", Contact(" User1 ", "Name", null).Username);
        }

        [Fact]
        public void BlankDisplayNameFallsBackToTheRawUsername()
        {
            GARSARALocalClient contact = Contact("User1", "   ", null);

            Assert.Equal("User1", contact.DisplayName);
            // A whitespace-only display name falls back to the raw username, and the parentheses
            // also show it without lowering.
            Assert.Equal("User1 (User1)", contact.DisplayString);
        }

        [Fact]
        public void DisplayStringShowsTheStatusOnlyWhenThereIsOne()
        {
            // The display name is trimmed, and the status follows " - " only when it is not blank.
            Assert.Equal("Name - Busy (User1)", Contact("User1", " Name ", "Busy").DisplayString);
            Assert.Equal("Name (User1)", Contact("User1", "Name", " ").DisplayString);
        }
    }
}
