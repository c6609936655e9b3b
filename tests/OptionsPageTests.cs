/*
 * Tests drive the real options page through StandInDTE against the current user's registry, and
 * check what the page shows on opening and what it writes on OK. Every test first seeds the shared
 * add-in key with WriteKey and then opens a page with Open, which calls OnAfterCreated. Find
 * reaches the page's named controls and Raise fires their protected event methods. xUnit builds a
 * new instance for each test, so each test gets its own template folder, and Dispose deletes that
 * folder afterwards.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using OptionsDialog;
using ToolsOptionsPageCS;
using Xunit;

namespace ToolsOptionsPageCS.Tests
{
    /// <summary>
    /// Opens the real page through the stand-in's DTE object. Mono keeps a key's values apart for
    /// each spelling of its path, so the values are written through the page's own spelling. Once
    /// the page closes its key, Mono's other open handles to it read nothing, so the key is opened
    /// again after each step of the page.
    /// </summary>
    public class OptionsPageTests : IDisposable
    {
        /// <summary>
        /// Root9 is only handed to the page as the DTE's root; all of the tests' own reads and
        /// writes go through AddinKey's spelling of the path.
        /// </summary>
        const string Root9 = @"Software\Microsoft\VisualStudio\9.0";
        /// <summary>
        /// These are the seven blocks whose CommentName values are seeded and checked one by one.
        /// </summary>
        static string[] BlockNames = new string[] { "File", "Class", "Struct", "Enum", "Function", "Variable", "Generic" };

        private string templateDir;

        /// <summary>
        /// Each test gets a template folder holding two templates and a file that is not one.
        /// </summary>
        public OptionsPageTests()
        {
            // A random folder name keeps tests from sharing templates; Dispose deletes it
            // recursively.
            templateDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(templateDir);
            File.WriteAllText(Path.Combine(templateDir, "a.cht"), "");
            File.WriteAllText(Path.Combine(templateDir, "b.cht"), "");
            // The page is expected to list only a.cht and b.cht, so this file checks that other
            // files are left out.
            File.WriteAllText(Path.Combine(templateDir, "notes.txt"), "");
        }

        public void Dispose()
        {
            Directory.Delete(templateDir, true);
        }

        /// <summary>
        /// CreateSubKey opens the key, or creates it if absent, and returns a new handle on each
        /// call, which the tests use to reopen the key after each step of the page.
        /// </summary>
        static RegistryKey AddinKey(string version)
        {
            return Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Microsoft\VisualStudio\" + version + @"\Addins\CommentHelper.Connect");
        }

        /// <summary>
        /// Writes the add-in's values with each block's template named after the block, e.g. "Enum.cht".
        /// </summary>
        RegistryKey WriteKey(string version, int configOptions)
        {
            // The key is returned open so a test can change values before the page reads them.
            RegistryKey key = AddinKey(version);
            // Stored as a DWord, the value reads back as an int, which the tests' int comparisons
            // of ConfigOptions rely on.
            key.SetValue("ConfigOptions", configOptions, RegistryValueKind.DWord);
            key.SetValue("TemplateDir", templateDir);
            foreach (string block in BlockNames)
                key.SetValue(block + "CommentName", block + ".cht");
            return key;
        }

        static OptionsPage Open(string root)
        {
            OptionsPage page = new OptionsPage();
            page.OnAfterCreated(new StandInDTE(root));
            return page;
        }

        static T Find<T>(OptionsPage page, string name) where T : Control
        {
            // Controls.Find with true also searches nested containers; an unknown name throws on
            // [0] and a different control type fails the cast.
            return (T) page.Controls.Find(name, true)[0];
        }

        /// <summary>
        /// Raises a control's event as the user's click or double-click would.
        /// </summary>
        static void Raise(Control control, string method)
        {
            // OnClick and OnDoubleClick are protected, so reflection calls them to run the
            // handlers the page attached. A method name that does not exist here gives null and
            // then a NullReferenceException.
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
        }

        [Fact]
        public void OpenShowsOptionsAndTemplates()
        {
            // 1|4|32|128 = 165, which checks the smart-insert box, selects Ask to Save (4), checks
            // the location box (32) and selects Warnings (128).
            WriteKey("9.0", 1 | 4 | 32 | 128);

            OptionsPage page = Open(Root9);

            Assert.True(Find<CheckBox>(page, "chkSmartInsert").Checked);
            Assert.Equal("Ask to Save", Find<ComboBox>(page, "cmbAutoSave").SelectedItem);
            Assert.True(Find<CheckBox>(page, "chkLocation").Checked);
            Assert.Equal("Warnings", Find<ComboBox>(page, "cmbLogFile").SelectedItem);
            Assert.Equal(templateDir, Find<TextBox>(page, "txtTemplateDirectory").Text);
            ListBox list = Find<ListBox>(page, "lstTemplateFiles");
            string[] names = new string[list.Items.Count];
            list.Items.CopyTo(names, 0);
            Array.Sort(names);
            Assert.Equal(new string[] { "a.cht", "b.cht" }, names);
            Assert.True(Find<RadioButton>(page, "optFile").Checked);
            Assert.Equal("File.cht", Find<TextBox>(page, "txtTemplateFileName").Text);
        }

        [Fact]
        public void OpenResolvesOverlappingBits()
        {
            // 334 sets Ask to Save's 4 together with Never Save's 8, and Errors' 256 together with
            // 64. The asserts show the page choosing Never Save over Ask to Save and Info over
            // Errors.
            WriteKey("9.0", 2 | 4 | 8 | 64 | 256);

            OptionsPage page = Open(Root9);

            Assert.Equal("Never Save", Find<ComboBox>(page, "cmbAutoSave").SelectedItem);
            Assert.Equal("Info", Find<ComboBox>(page, "cmbLogFile").SelectedItem);
        }

        [Fact]
        public void Root80ReadsThe80Key()
        {
            WriteKey("9.0", 0);
            // 9.0 holds 0 and 8.0 holds 1, so a checked smart-insert box can only come from the
            // 8.0 key.
            WriteKey("8.0", 1);

            OptionsPage page = Open(@"Software\Microsoft\VisualStudio\8.0");

            Assert.True(Find<CheckBox>(page, "chkSmartInsert").Checked);
        }

        [Fact]
        public void DoubleClickAssignsItemToCheckedBlock()
        {
            WriteKey("9.0", 0);
            OptionsPage page = Open(Root9);
            TextBox name = Find<TextBox>(page, "txtTemplateFileName");
            ListBox list = Find<ListBox>(page, "lstTemplateFiles");

            Find<RadioButton>(page, "optEnum").Checked = true;
            Assert.Equal("Enum.cht", name.Text);
            // NEW enables the list, and a double-click then assigns the selected file to whichever
            // block's option is checked. OK writes all seven names, but only Enum's has changed.
            Find<Button>(page, "btnAssignNew").PerformClick();
            Assert.True(list.Enabled);
            list.SelectedIndex = list.Items.IndexOf("b.cht");
            Raise(list, "OnDoubleClick");
            page.OnOK();

            RegistryKey key = AddinKey("9.0");
            foreach (string block in BlockNames)
                Assert.Equal(block == "Enum" ? "b.cht" : block + ".cht", key.GetValue(block + "CommentName"));
        }

        [Fact]
        public void NewAfterDirectoryChangeUnassignsAllBlocks()
        {
            WriteKey("9.0", 0);
            OptionsPage page = Open(Root9);
            // The folder in the key is changed under the open page, and after that NEW clears
            // every block's name. OK then writes the page's own folder back to the key.
            AddinKey("9.0").SetValue("TemplateDir", Path.GetTempPath());

            Find<Button>(page, "btnAssignNew").PerformClick();
            Assert.Equal("<not assigned>", Find<TextBox>(page, "txtTemplateFileName").Text);
            // A second NEW for another block keeps the first assignment.
            ListBox list = Find<ListBox>(page, "lstTemplateFiles");
            list.SelectedIndex = list.Items.IndexOf("a.cht");
            Raise(list, "OnDoubleClick");
            Find<RadioButton>(page, "optClass").Checked = true;
            Find<Button>(page, "btnAssignNew").PerformClick();
            list.SelectedIndex = list.Items.IndexOf("b.cht");
            Raise(list, "OnDoubleClick");
            page.OnOK();

            RegistryKey key = AddinKey("9.0");
            Assert.Equal(templateDir, key.GetValue("TemplateDir"));
            foreach (string block in BlockNames)
                Assert.Equal(block == "File" ? "a.cht" : block == "Class" ? "b.cht" : "<not assigned>", key.GetValue(block + "CommentName"));
        }

        [Fact]
        public void OpenWithoutNameOrDirectoryShowsEmpty()
        {
            RegistryKey key = WriteKey("9.0", 0);
            // With no FileCommentName value and a folder that does not exist, the page shows an
            // empty list and an empty name, not "<not assigned>".
            key.DeleteValue("FileCommentName");
            key.SetValue("TemplateDir", Path.Combine(templateDir, "gone"));

            OptionsPage page = Open(Root9);

            Assert.Equal(0, Find<ListBox>(page, "lstTemplateFiles").Items.Count);
            Assert.Equal("", Find<TextBox>(page, "txtTemplateFileName").Text);
        }

        [Fact]
        public void OkWritesMaskFromControls()
        {
            // The key starts at 67. After the three edits OK writes 264 (8|256), so 1, 2 and 64
            // are all dropped: the mask is rebuilt from the controls rather than edited bit by
            // bit.
            WriteKey("9.0", 1 | 2 | 64);
            OptionsPage page = Open(Root9);

            Find<CheckBox>(page, "chkSmartInsert").Checked = false;
            Find<ComboBox>(page, "cmbAutoSave").SelectedItem = "Never Save";
            Find<ComboBox>(page, "cmbLogFile").SelectedItem = "Errors";
            page.OnOK();

            Assert.Equal(8 | 256, AddinKey("9.0").GetValue("ConfigOptions"));
        }

        [Fact]
        public void PropertiesObjectReadsAndWritesKey()
        {
            WriteKey("9.0", 0);
            object properties = null;
            // GetProperties fills the ref argument with an OptionPageProperties object tied to the
            // same key.
            Open(Root9).GetProperties(ref properties);
            OptionPageProperties options = (OptionPageProperties) properties;

            options.CHConfigOptions = 33;
            options.FileTemplateName = "b.cht";
            RegistryKey key = AddinKey("9.0");
            Assert.Equal(33, key.GetValue("ConfigOptions"));
            Assert.Equal("b.cht", key.GetValue("FileCommentName"));

            // The values are changed behind the object's back, so the matching reads show that its
            // getters read the key each time, just as its setters wrote through at once.
            key.SetValue("ConfigOptions", 5, RegistryValueKind.DWord);
            key.SetValue("FileCommentName", "a.cht");
            Assert.Equal(5, options.CHConfigOptions);
            Assert.Equal("a.cht", options.FileTemplateName);
        }
    }
}
