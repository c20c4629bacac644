/*
 * Checks settings loading and saving, the file logger, licence parsing and checks, the list editor
 * form and the about dialog against real files and forms. Each test gets its own temporary folder.
 * The folder is made in SetUp under a random name and deleted with all its contents in TearDown,
 * so no file carries over between tests. The form tests run on an STA thread and show their forms
 * before clicking, since a Windows Forms button acts on PerformClick only while it is visible. The
 * about dialog test swaps the image resource manager through reflection and puts it back in
 * finally.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using Elrofen.Licensing;
using NUnit.Framework;

namespace Elrofen.Tests
{
    [TestFixture]
    public class AppComponentTests
    {
        private string folder;

        [SetUp]
        public void MakeFolder()
        {
            folder = Path.Combine(Path.GetTempPath(), "AppComponentTests-" + Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
        }

        [TearDown]
        public void RemoveFolder()
        {
            Directory.Delete(folder, true);
        }

        [Test]
        public void SettingsLoadRaisesTheSpeakerBackHeightAndSaveWritesTheSettingsBack()
        {
            string file = Path.Combine(folder, "settings.xml");
            // A stored height of 8 must load as 15, so FromFile raises it; the 40 saved below
            // reads back unchanged.
            File.WriteAllText(file, "<settings version=\"7\"><softwarecontrol><licensefile>room.lic</licensefile></softwarecontrol>"
                + "<fullscreen><speakerbackheight>8</speakerbackheight></fullscreen></settings>");

            Settings settings = Settings.FromFile(file);
            Assert.That(settings.fullscreencontrol.speakerbackheight, Is.EqualTo(15));
            Assert.That(settings.softwarecontrol.licensefile, Is.EqualTo("room.lic"));
            // The version attribute comes back as text, not as a number.
            Assert.That(settings.version, Is.EqualTo("7"));

            settings.fullscreencontrol.speakerbackheight = 40;
            Settings.SaveSettingsFile(file, settings);
            Settings saved = Settings.FromFile(file);
            Assert.That(saved.fullscreencontrol.speakerbackheight, Is.EqualTo(40));
            Assert.That(saved.softwarecontrol.licensefile, Is.EqualTo("room.lic"));
        }

        [Test]
        public void FileLoggerAppendsTimeStampedLinesToEachFile()
        {
            string primary = Path.Combine(folder, "primary.log"), secondary = Path.Combine(folder, "secondary.log");
            string extra = Path.Combine(folder, "extra.log"), synced = Path.Combine(folder, "synced.log");
            // The asserts below show that the constructor creates the primary and secondary files
            // at once, while the extra and synced files appear only with their first line.
            FileLogger logger = new FileLogger(primary, secondary, extra, synced);
            Assert.That(File.Exists(primary) && File.Exists(secondary), Is.True);
            Assert.That(File.Exists(extra) || File.Exists(synced), Is.False);

            logger.LogPrimary("camera 1 moved");
            logger.LogPrimary("camera 2 moved");
            logger.LogExtra("mic 4 on");
            logger.LogSynced("preset 3");

            // Each line ends with its message but is longer than it, which is where the time stamp
            // sits; the secondary file stays empty, so LogPrimary does not also write there.
            string[] lines = File.ReadAllLines(primary);
            Assert.That(lines.Length, Is.EqualTo(2));
            Assert.That(lines[1], Does.EndWith("camera 2 moved"));
            Assert.That(lines[1].Length, Is.GreaterThan("camera 2 moved".Length));
            Assert.That(File.ReadAllText(secondary), Is.Empty);
            Assert.That(File.ReadAllLines(extra).Single(), Does.EndWith("mic 4 on"));
            Assert.That(File.ReadAllLines(synced).Single(), Does.EndWith("preset 3"));
        }

        /// <summary>
        /// Builds a licence in the XML layout that LicenseFile reads; a null key leaves the Key
        /// element out, and every file written here carries a quota of 25.
        /// </summary>
        private string WriteLicence(string key, string machineCode, string expiry)
        {
            string file = Path.Combine(folder, Path.GetRandomFileName() + ".lic");
            File.WriteAllText(file, "<ARTEC>" + (key == null ? string.Empty : "<Key>" + key + "</Key>")
                + "<Body><CustomerInfo>Council chamber</CustomerInfo><ExpDate>" + expiry + "</ExpDate>"
                + "<MachineCode>" + machineCode + "</MachineCode><NrOfStudents>25</NrOfStudents></Body></ARTEC>");
            return file;
        }

        private static string ThisMachinesMac()
        {
            // Takes the first adapter that reports a MAC so the licence names this machine; with
            // no such adapter a fixed text is used.
            NetworkInterfaceForLic adapter = NetworkInterfaceForLic.getNetworkInterfaces().FirstOrDefault(n => !string.IsNullOrEmpty(n.getMacAddress()));
            return adapter == null ? "001122AABBCC" : adapter.getMacAddress();
        }

        [Test]
        public void AWellFormedLicenceFileIsRefusedByTheSignatureCheck()
        {
            // The key is well-formed text but not a signature for this body, so the file parses
            // yet fails the signature check.
            LicenseFile licence = new LicenseFile(WriteLicence("c2lnbmF0dXJl", ThisMachinesMac(), "2099-12-31"));

            Assert.That(licence.IsWellFormed(), Is.True);
            Assert.That(licence.IsSignatureValid(), Is.False);
        }

        [Test]
        public void LicenceChecksRefuseAMissingKeyAnotherMachineAndAPastExpiry()
        {
            // Without a Key element the file is not well-formed, even though the body is complete.
            Assert.That(new LicenseFile(WriteLicence(null, ThisMachinesMac(), "2099-12-31")).IsWellFormed(), Is.False);

            // Another machine's code and a 2001 expiry fail both checks, yet the quota is still
            // read from the body.
            LicenseFile elsewhere = new LicenseFile(WriteLicence("c2lnbmF0dXJl", "0000DEADBEEF", "2001-01-31"));
            Assert.That(elsewhere.IsForThisMachine(), Is.False);
            Assert.That(elsewhere.IsActive(), Is.False);
            Assert.That(elsewhere.GetQuota(), Is.EqualTo(25));

            File.WriteAllText(Path.Combine(folder, "broken.lic"), "<ARTEC><Key>");
            // Truncated XML makes the constructor itself throw, so the file is parsed when the
            // object is made.
            Assert.Throws<System.InvalidOperationException>(() => new LicenseFile(Path.Combine(folder, "broken.lic")));
        }

        [Test, Apartment(ApartmentState.STA)]
        public void ListEditorFormRenamesRemovesMovesAndWritesBackOnOk()
        {
            List<string> items = new List<string> { "Chair", "Left", "Right", "Guest" };
            using (ListEditorForm form = new ListEditorForm())
            {
                // The form is given the list itself; the asserts below show that it edits a copy
                // and writes into this list only on OK.
                form.SetItems(items);
                form.Show();
                ListView list = form.Controls.OfType<ListView>().Single();
                // The buttons' names are hidden texts, so they are found by tab order: add 1,
                // remove 2, OK 3, up 7, down 8.
                Button add = ButtonAt(form, 1), remove = ButtonAt(form, 2), ok = ButtonAt(form, 3), up = ButtonAt(form, 7), down = ButtonAt(form, 8);

                Select(list, 0);
                down.PerformClick();   // Left, Chair, Right, Guest
                Select(list, 3);
                up.PerformClick();     // Left, Chair, Guest, Right
                up.PerformClick();     // Left, Guest, Chair, Right
                list.Items[0].Text = "Left wing";
                Select(list, 3);
                remove.PerformClick(); // Left wing, Guest, Chair
                add.PerformClick();    // Left wing, Guest, Chair, (new, selected)
                // Add appends a new item and leaves only that item selected, so it can be renamed
                // at once.
                Assert.That(list.SelectedIndices.Cast<int>(), Is.EqualTo(new[] { 3 }));
                list.Items[3].Text = "Clerk";
                Assert.That(items, Is.EqualTo(new[] { "Chair", "Left", "Right", "Guest" }));

                ok.PerformClick();
                Assert.That(items, Is.EqualTo(new[] { "Left wing", "Guest", "Chair", "Clerk" }));
                // GetItems returns the very list given to SetItems, which OK rewrote in place
                // rather than replaced.
                Assert.That(form.GetItems(), Is.SameAs(items));
            }
        }

        private static Button ButtonAt(Form form, int tabIndex)
        {
            // Single throws if no button, or more than one, has this tab index.
            return form.Controls.OfType<Button>().Single(b => b.TabIndex == tabIndex);
        }

        private static void Select(ListView list, int index)
        {
            // A ListView allows several selected items by default, so the old selection is cleared
            // before the buttons act on this one.
            list.SelectedIndices.Clear();
            list.Items[index].Selected = true;
        }

        /// <summary>
        /// ImageResources finds its art under a hidden resource name, which the StringTable
        /// stand-in does not give; the test hands it a blank placeholder in its place.
        /// </summary>
        private sealed class BlankArt : ResourceManager
        {
            public override object GetObject(string name, CultureInfo culture)
            {
                // Gives a new 1 by 1 bitmap for every name and culture, so any image the dialog
                // asks for exists.
                return new System.Drawing.Bitmap(1, 1);
            }
        }

        [Test, Apartment(ApartmentState.STA)]
        public void AboutDialogShowsTheExpiryNoticeWithItsPicture()
        {
            // Reaches ImageResources by name and replaces its static resourceMan field, so its
            // lookups go to BlankArt.
            FieldInfo art = typeof(AboutDialog).Assembly.GetType("ImageResources").GetField("resourceMan", BindingFlags.NonPublic | BindingFlags.Static);
            art.SetValue(null, new BlankArt());
            try
            {
                using (AboutDialog dialog = new AboutDialog())
                {
                    dialog.Show();
                    Assert.That(dialog.Visible, Is.True);
                    Assert.That(dialog.StartPosition, Is.EqualTo(FormStartPosition.CenterParent));
                    // The expiry notice is in Korean; the label is found by the word for expiry
                    // rather than by its full text.
                    Assert.That(dialog.Controls.OfType<Label>().Any(l => l.Text.Contains("만료")), Is.True);
                    PictureBox picture = dialog.Controls.OfType<PictureBox>().Single();
                    Assert.That(picture.Image, Is.Not.Null);
                    Assert.That(picture.SizeMode, Is.EqualTo(PictureBoxSizeMode.StretchImage));
                }
            }
            finally
            {
                // Cleared again so the blank art does not leak into later tests in the same run.
                art.SetValue(null, null);
            }
        }
    }
}
