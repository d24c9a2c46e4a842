/*
 * Checks that the credentials read as admin/admin when nothing is stored, and that values set
 * through one Authentication instance are read back by a fresh one. The constructor saves and then
 * clears the two registry values before each test, and Dispose puts them back.
 */
using System;
using System.Text;
using Microsoft.Win32;
using Xunit;

namespace Prog3.Tests
{
    // Runs on the user's own registry key, so what was stored there is put back afterwards.
    public class AuthenticationTests : IDisposable
    {
        private const string Key = @"Software\Prog3";
        private static readonly string[] Names = { "hocus", "pocus" };
        private readonly object[] saved = new object[Names.Length];
        private readonly Authentication.Authentication auth = new Authentication.Authentication();

        public AuthenticationTests()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Key))
            {
                for (int i = 0; i < Names.Length; i++)
                {
                    saved[i] = key.GetValue(Names[i]);
                    // The false argument makes deleting an absent value a no-op instead of an
                    // exception.
                    key.DeleteValue(Names[i], false);
                }
            }
        }

        public void Dispose()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Key))
            {
                for (int i = 0; i < Names.Length; i++)
                {
                    key.DeleteValue(Names[i], false);
                    // A null saved entry means the value did not exist before the test, so it
                    // stays deleted.
                    if (saved[i] != null)
                        key.SetValue(Names[i], saved[i]);
                }
            }
        }

        [Fact]
        public void NothingStoredGivesAdminAdmin()
        {
            Assert.Equal("admin", auth.Username);
            Assert.Equal("admin", auth.Password);
        }

        [Fact]
        public void UsernameAndPasswordAreStoredScrambledAndReadBack()
        {
            auth.Username = "operator";
            auth.Password = "pass";

            Authentication.Authentication other = new Authentication.Authentication();
            Assert.Equal("operator", other.Username);
            Assert.Equal("pass", other.Password);
            // The scrambled text is pinned only as a whole. The next assertion ties
            // GetUsernameBytes to that text's UTF-8 encoding.
            Assert.Equal("08Oo{o}ouk*+()./,-\"# !&'$%:;89>?<=", other.EncrUsername);
            Assert.Equal(Encoding.UTF8.GetBytes(other.EncrUsername), other.GetUsernameBytes());
        }
    }
}
