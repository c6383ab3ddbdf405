/*
 * Calls the application's private static CheckXml through reflection on temporary files: a
 * complete config passes, a truncated one fails, and the complete one still passes while another
 * stream holds it unshared.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace ClearOrderController.Tests
{
    public class CheckXmlTests
    {
        private static bool CheckXml(string file)
        {
            // Passing true makes a missing assembly or type fail the test at once instead of
            // returning null.
            Type program = Type.GetType("ClearOrderController.Program, ClearOrderController", true);
            MethodInfo checkXml = program.GetMethod("CheckXml", BindingFlags.NonPublic | BindingFlags.Static);
            return (bool)checkXml.Invoke(null, new object[] { file });
        }

        [Fact]
        public void KeepsWellFormedOrLockedAndRejectsTruncatedFiles()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            try
            {
                string good = Path.Combine(dir, "good.config");
                File.WriteAllText(good, "<?xml version=\"1.0\"?><configuration><userSettings /></configuration>");
                Assert.True(CheckXml(good));

                string truncated = Path.Combine(dir, "truncated.config");
                File.WriteAllText(truncated, "<?xml version=\"1.0\"?><configuration><userSett");
                Assert.False(CheckXml(truncated));

                // FileShare.None locks the file while this handle lives, so a locked file must
                // count as kept, not rejected.
                using (new FileStream(good, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    Assert.True(CheckXml(good));
                }
            }
            finally
            {
                // The recursive delete removes both files even when an assertion fails.
                Directory.Delete(dir, true);
            }
        }
    }
}
