// Stands in for Visual Studio's Tools > Options dialog: it creates the page, calls OnAfterCreated
// with the DTE object before showing it, and OnOK, OnCancel or OnHelp from its buttons.
using System;
using System.Windows.Forms;
using Microsoft.Win32;
using ToolsOptionsPageCS;

namespace OptionsDialog
{
    static class Program
    {
        /// <summary>
        /// The only argument is the registry root, by default Visual Studio 2008's.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            string root = @"Software\Microsoft\VisualStudio\9.0";
            if (args.Length > 0)
                root = args[0];

            // The page cannot open without the add-in's values, so they are written as its setup
            // would. The key is closed before the page opens its own.
            RegistryKey key = Registry.CurrentUser.CreateSubKey(root + @"\Addins\CommentHelper.Connect");
            if (key.GetValue("TemplateDir") == null)
            {
                key.SetValue("ConfigOptions", 0, RegistryValueKind.DWord);
                key.SetValue("TemplateDir", Environment.CurrentDirectory);
                foreach (string block in new string[] { "File", "Class", "Struct", "Enum", "Function", "Variable", "Generic" })
                    key.SetValue(block + "CommentName", "<not assigned>");
            }
            key.Close();

            Form dialog = new Form();
            dialog.Text = "Options";
            dialog.AutoSize = true;
            // The page and the row of buttons below it, each at its size once scaled to the font.
            FlowLayoutPanel layout = new FlowLayoutPanel();
            layout.FlowDirection = FlowDirection.TopDown;
            layout.AutoSize = true;
            dialog.Controls.Add(layout);
            OptionsPage page = new OptionsPage();
            layout.Controls.Add(page);
            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.AutoSize = true;
            buttons.Anchor = AnchorStyles.Right;
            layout.Controls.Add(buttons);

            Button ok = AddButton(buttons, "OK");
            ok.Click += delegate { page.OnOK(); dialog.Close(); };
            Button cancel = AddButton(buttons, "Cancel");
            cancel.Click += delegate { page.OnCancel(); dialog.Close(); };
            Button help = AddButton(buttons, "Help");
            help.Click += delegate { page.OnHelp(); };

            page.OnAfterCreated(new StandInDTE(root));
            Application.Run(dialog);
        }

        static Button AddButton(FlowLayoutPanel buttons, string text)
        {
            Button button = new Button();
            button.Text = text;
            buttons.Controls.Add(button);
            return button;
        }
    }
}
