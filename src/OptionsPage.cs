/*
 * Provides a tools options page where the user picks a template directory, assigns a *.cht
 * template file to each of seven comment block types, and sets flag options packed into one
 * integer bit mask. OnAfterCreated loads the mask and eight strings from a per-user registry key
 * into static fields and maps them onto the controls. The radio buttons, list and NEW button then
 * edit the string array in memory, and OnOK packs the controls back into the mask and writes the
 * mask and strings. Because the state is static, all page instances share it. OptionPageProperties
 * reads and writes the registry directly, not these fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using EnvDTE;
using Microsoft.Win32;

namespace ToolsOptionsPageCS
{
    /// <summary>
    /// The host calls OnAfterCreated once the page exists, then OnOK or OnCancel when the dialog
    /// closes, so every control is filled before the user can touch it.
    /// </summary>
    public class OptionsPage : UserControl, IDTToolsOptionsPage
    {
        /// <summary>
        /// One shared instance, handed to the host by GetProperties.
        /// </summary>
        static OptionPageProperties _propertiesObject = new OptionPageProperties();

        /// <summary>
        /// Bit 1 is Smart Insert, 2/4/8 are the Auto Save list entries, 16 is Block Indent, 32 is
        /// Post Function, and 64/128/256 are the Info/Warnings/Errors log levels; no log bit means
        /// None.
        /// </summary>
        private static int ConfigOptions;
        /// <summary>
        /// Index 0 holds the template directory; indexes 1 to 7 hold the File, Class, Struct, Enum,
        /// Function, Variable and Generic template names, in the order of the radio handlers and
        /// registry value names.
        /// </summary>
        private static string[] TemplateFileNames = new String[8];
        /// <summary>
        /// Selects the 9.0 registry path when true and the 8.0 path otherwise, in all four registry
        /// helpers.
        /// </summary>
        private static bool bVS2008;
        /// <summary>
        /// The directory for which NEW last set every block to not assigned.
        /// </summary>
        private static string ClearedTemplateDir;
        /// <summary>
        /// Set when a registry write throws; reset only in OnAfterCreated.
        /// </summary>
        private static bool bRegFailure;

        private IContainer components;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private CheckBox chkSmartInsert;
        private Label label1;
        private TextBox txtTemplateDirectory;
        private Button btnBrowse;
        private FolderBrowserDialog folderBrowserDialog1;
        private RadioButton optFile;
        private RadioButton optEnum;
        private RadioButton optStruct;
        private RadioButton optGeneric;
        private RadioButton optVariable;
        private RadioButton optFunction;
        private RadioButton optClass;
        private ListBox lstTemplateFiles;
        private Button btnAssignNew;
        private TextBox txtTemplateFileName;
        private Label label2;
        private ComboBox cmbAutoSave;
        private Label label3;
        private CheckBox chkBlockIndent;
        private CheckBox chkLocation;
        private ComboBox cmbLogFile;
        private Label label4;

        public OptionsPage()
        {
            InitializeComponent();

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.txtTemplateFileName = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.btnAssignNew = new System.Windows.Forms.Button();
            this.optGeneric = new System.Windows.Forms.RadioButton();
            this.optEnum = new System.Windows.Forms.RadioButton();
            this.optStruct = new System.Windows.Forms.RadioButton();
            this.optVariable = new System.Windows.Forms.RadioButton();
            this.optFunction = new System.Windows.Forms.RadioButton();
            this.optClass = new System.Windows.Forms.RadioButton();
            this.optFile = new System.Windows.Forms.RadioButton();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.lstTemplateFiles = new System.Windows.Forms.ListBox();
            this.txtTemplateDirectory = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.chkSmartInsert = new System.Windows.Forms.CheckBox();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.cmbAutoSave = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.chkBlockIndent = new System.Windows.Forms.CheckBox();
            this.chkLocation = new System.Windows.Forms.CheckBox();
            this.cmbLogFile = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.txtTemplateFileName);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.btnAssignNew);
            this.groupBox1.Controls.Add(this.optGeneric);
            this.groupBox1.Controls.Add(this.optEnum);
            this.groupBox1.Controls.Add(this.optStruct);
            this.groupBox1.Controls.Add(this.optVariable);
            this.groupBox1.Controls.Add(this.optFunction);
            this.groupBox1.Controls.Add(this.optClass);
            this.groupBox1.Controls.Add(this.optFile);
            this.groupBox1.Location = new System.Drawing.Point(3, 167);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(391, 74);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Comment Block Types";
            // 
            // txtTemplateFileName
            // 
            this.txtTemplateFileName.Enabled = false;
            this.txtTemplateFileName.Location = new System.Drawing.Point(150, 45);
            this.txtTemplateFileName.Name = "txtTemplateFileName";
            this.txtTemplateFileName.Size = new System.Drawing.Size(179, 20);
            this.txtTemplateFileName.TabIndex = 7;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(6, 48);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(138, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "Assigned Template File";
            // 
            // btnAssignNew
            // 
            this.btnAssignNew.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnAssignNew.Location = new System.Drawing.Point(337, 45);
            this.btnAssignNew.Name = "btnAssignNew";
            this.btnAssignNew.Size = new System.Drawing.Size(48, 23);
            this.btnAssignNew.TabIndex = 8;
            this.btnAssignNew.Text = "NEW";
            this.btnAssignNew.UseVisualStyleBackColor = true;
            this.btnAssignNew.Click += new System.EventHandler(this.btnAssignNew_Click);
            // 
            // optGeneric
            // 
            this.optGeneric.AutoSize = true;
            this.optGeneric.Location = new System.Drawing.Point(337, 19);
            this.optGeneric.Name = "optGeneric";
            this.optGeneric.Size = new System.Drawing.Size(45, 17);
            this.optGeneric.TabIndex = 13;
            this.optGeneric.TabStop = true;
            this.optGeneric.Text = "Gen";
            this.optGeneric.UseVisualStyleBackColor = true;
            this.optGeneric.CheckedChanged += new System.EventHandler(this.optGeneric_CheckedChanged_1);
            // 
            // optEnum
            // 
            this.optEnum.AutoSize = true;
            this.optEnum.Location = new System.Drawing.Point(171, 19);
            this.optEnum.Name = "optEnum";
            this.optEnum.Size = new System.Drawing.Size(52, 17);
            this.optEnum.TabIndex = 15;
            this.optEnum.TabStop = true;
            this.optEnum.Text = "Enum";
            this.optEnum.UseVisualStyleBackColor = true;
            this.optEnum.CheckedChanged += new System.EventHandler(this.optEnum_CheckedChanged_1);
            // 
            // optStruct
            // 
            this.optStruct.AutoSize = true;
            this.optStruct.Location = new System.Drawing.Point(110, 19);
            this.optStruct.Name = "optStruct";
            this.optStruct.Size = new System.Drawing.Size(53, 17);
            this.optStruct.TabIndex = 14;
            this.optStruct.TabStop = true;
            this.optStruct.Text = "Struct";
            this.optStruct.UseVisualStyleBackColor = true;
            this.optStruct.CheckedChanged += new System.EventHandler(this.optStruct_CheckedChanged_1);
            // 
            // optVariable
            // 
            this.optVariable.AutoSize = true;
            this.optVariable.Location = new System.Drawing.Point(288, 19);
            this.optVariable.Name = "optVariable";
            this.optVariable.Size = new System.Drawing.Size(41, 17);
            this.optVariable.TabIndex = 12;
            this.optVariable.TabStop = true;
            this.optVariable.Text = "Var";
            this.optVariable.UseVisualStyleBackColor = true;
            this.optVariable.CheckedChanged += new System.EventHandler(this.optVariable_CheckedChanged_1);
            // 
            // optFunction
            // 
            this.optFunction.AutoSize = true;
            this.optFunction.Location = new System.Drawing.Point(231, 19);
            this.optFunction.Name = "optFunction";
            this.optFunction.Size = new System.Drawing.Size(49, 17);
            this.optFunction.TabIndex = 11;
            this.optFunction.TabStop = true;
            this.optFunction.Text = "Func";
            this.optFunction.UseVisualStyleBackColor = true;
            this.optFunction.CheckedChanged += new System.EventHandler(this.optFunction_CheckedChanged_1);
            // 
            // optClass
            // 
            this.optClass.AutoSize = true;
            this.optClass.Location = new System.Drawing.Point(52, 19);
            this.optClass.Name = "optClass";
            this.optClass.Size = new System.Drawing.Size(50, 17);
            this.optClass.TabIndex = 10;
            this.optClass.TabStop = true;
            this.optClass.Text = "Class";
            this.optClass.UseVisualStyleBackColor = true;
            this.optClass.CheckedChanged += new System.EventHandler(this.optClass_CheckedChanged_1);
            // 
            // optFile
            // 
            this.optFile.AutoSize = true;
            this.optFile.Location = new System.Drawing.Point(3, 19);
            this.optFile.Name = "optFile";
            this.optFile.Size = new System.Drawing.Size(41, 17);
            this.optFile.TabIndex = 9;
            this.optFile.TabStop = true;
            this.optFile.Text = "File";
            this.optFile.UseVisualStyleBackColor = true;
            this.optFile.CheckedChanged += new System.EventHandler(this.optFile_CheckedChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.lstTemplateFiles);
            this.groupBox2.Controls.Add(this.txtTemplateDirectory);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Controls.Add(this.btnBrowse);
            this.groupBox2.Location = new System.Drawing.Point(3, 3);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(391, 158);
            this.groupBox2.TabIndex = 0;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Available Template Files";
            // 
            // lstTemplateFiles
            // 
            this.lstTemplateFiles.Enabled = false;
            this.lstTemplateFiles.FormattingEnabled = true;
            this.lstTemplateFiles.Location = new System.Drawing.Point(126, 52);
            this.lstTemplateFiles.Name = "lstTemplateFiles";
            this.lstTemplateFiles.Size = new System.Drawing.Size(154, 95);
            this.lstTemplateFiles.TabIndex = 16;
            this.lstTemplateFiles.SelectedIndexChanged += new System.EventHandler(this.lstTemplateFiles_SelectedIndexChanged);
            this.lstTemplateFiles.DoubleClick += new System.EventHandler(this.lstTemplateFiles_DoubleClick);
            // 
            // txtTemplateDirectory
            // 
            this.txtTemplateDirectory.Location = new System.Drawing.Point(126, 23);
            this.txtTemplateDirectory.Name = "txtTemplateDirectory";
            this.txtTemplateDirectory.Size = new System.Drawing.Size(203, 20);
            this.txtTemplateDirectory.TabIndex = 4;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(6, 26);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(114, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "Template Directory";
            // 
            // btnBrowse
            // 
            this.btnBrowse.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnBrowse.Location = new System.Drawing.Point(335, 23);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(50, 23);
            this.btnBrowse.TabIndex = 5;
            this.btnBrowse.Text = "Browse";
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // chkSmartInsert
            // 
            this.chkSmartInsert.AutoSize = true;
            this.chkSmartInsert.Location = new System.Drawing.Point(12, 247);
            this.chkSmartInsert.Name = "chkSmartInsert";
            this.chkSmartInsert.Size = new System.Drawing.Size(82, 17);
            this.chkSmartInsert.TabIndex = 2;
            this.chkSmartInsert.Text = "Smart &Insert";
            this.chkSmartInsert.UseVisualStyleBackColor = true;
            // 
            // folderBrowserDialog1
            // 
            this.folderBrowserDialog1.ShowNewFolderButton = false;
            // 
            // cmbAutoSave
            // 
            this.cmbAutoSave.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbAutoSave.FormattingEnabled = true;
            this.cmbAutoSave.Items.AddRange(new object[] {
            "Save Always",
            "Ask to Save",
            "Never Save"});
            this.cmbAutoSave.Location = new System.Drawing.Point(308, 247);
            this.cmbAutoSave.Name = "cmbAutoSave";
            this.cmbAutoSave.Size = new System.Drawing.Size(86, 21);
            this.cmbAutoSave.TabIndex = 3;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(198, 247);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(104, 13);
            this.label3.TabIndex = 4;
            this.label3.Text = "Auto Save Selection";
            // 
            // chkBlockIndent
            // 
            this.chkBlockIndent.AutoSize = true;
            this.chkBlockIndent.Enabled = false;
            this.chkBlockIndent.Location = new System.Drawing.Point(12, 287);
            this.chkBlockIndent.Name = "chkBlockIndent";
            this.chkBlockIndent.Size = new System.Drawing.Size(86, 17);
            this.chkBlockIndent.TabIndex = 5;
            this.chkBlockIndent.Text = "Block Indent";
            this.chkBlockIndent.UseVisualStyleBackColor = true;
            this.chkBlockIndent.Visible = false;
            // 
            // chkLocation
            // 
            this.chkLocation.AutoSize = true;
            this.chkLocation.Location = new System.Drawing.Point(12, 267);
            this.chkLocation.Name = "chkLocation";
            this.chkLocation.Size = new System.Drawing.Size(91, 17);
            this.chkLocation.TabIndex = 6;
            this.chkLocation.Text = "Post Function";
            this.chkLocation.UseVisualStyleBackColor = true;
            // 
            // cmbLogFile
            // 
            this.cmbLogFile.FormattingEnabled = true;
            this.cmbLogFile.Items.AddRange(new object[] {
            "None",
            "Info",
            "Warnings",
            "Errors"});
            this.cmbLogFile.Location = new System.Drawing.Point(308, 274);
            this.cmbLogFile.Name = "cmbLogFile";
            this.cmbLogFile.Size = new System.Drawing.Size(86, 21);
            this.cmbLogFile.TabIndex = 7;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(216, 277);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(86, 13);
            this.label4.TabIndex = 8;
            this.label4.Text = "Log File Creation";
            // 
            // OptionsPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label4);
            this.Controls.Add(this.cmbLogFile);
            this.Controls.Add(this.chkLocation);
            this.Controls.Add(this.chkBlockIndent);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.cmbAutoSave);
            this.Controls.Add(this.chkSmartInsert);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Name = "OptionsPage";
            this.Size = new System.Drawing.Size(414, 305);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        /// Reads the option mask; unlike the setters, this has no exception handling, so registry
        /// errors reach the caller.
        /// </summary>
        public static int GetValueFromRegistry()
        {
            RegistryKey DTEKey;
            int nVal;

            if ( bVS2008 )
                DTEKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\VisualStudio\9.0\Addins\CommentHelper.Connect", false);
            else
                DTEKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\VisualStudio\8.0\Addins\CommentHelper.Connect", false);
            // A missing value reads as 0, which leaves every check box off and selects no Auto
            // Save entry.
            nVal = (int) DTEKey.GetValue("ConfigOptions", 0);
            DTEKey.Close();

            return nVal;
        }

        /// <summary>
        /// Writes the mask; on failure it shows the exception text in a message box and raises
        /// bRegFailure instead of throwing.
        /// </summary>
        public static void SetValueToRegistry(int value)
        {
            RegistryKey DTEKey;

            try
            {
                if (bVS2008)
                    DTEKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\VisualStudio\9.0\Addins\CommentHelper.Connect", true);
                else
                    DTEKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\VisualStudio\8.0\Addins\CommentHelper.Connect", true);
                // Stored as a DWORD so GetValueFromRegistry's int cast matches the stored type.
                DTEKey.SetValue("ConfigOptions", value, RegistryValueKind.DWord);
                DTEKey.Close();
            }

            catch (Exception e)
            {
                const string addText = "\nPlease try running Visual Studio with Administrator privileges and try again.";
                MessageBox.Show (e.Message + addText, "Comment Helper Options");
                bRegFailure = true;
            }
        }


        public static string GetStringFromRegistry(string _valueName)
        {
            RegistryKey DTEKey;
            string val;

            if (bVS2008)
                DTEKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\VisualStudio\9.0\Addins\CommentHelper.Connect", false);
            else
                DTEKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\VisualStudio\8.0\Addins\CommentHelper.Connect", false);
            // A missing value reads as an empty string.
            val = (string) DTEKey.GetValue(_valueName, "");
            DTEKey.Close();

            return val;
        }

        /// <summary>
        /// Same failure handling as SetValueToRegistry, for string values.
        /// </summary>
        public static void SetStringToRegistry(string _valueName, string _value)
        {
            RegistryKey DTEKey;

            try
            {
                if (bVS2008)
                    DTEKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\VisualStudio\9.0\Addins\CommentHelper.Connect", true);
                else
                    DTEKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\VisualStudio\8.0\Addins\CommentHelper.Connect", true);
                DTEKey.SetValue(_valueName, _value, RegistryValueKind.String);
                DTEKey.Close();
            }

            catch (Exception e)
            {
                const string addText = "\nPlease try running Visual Studio with Administrator privileges and try again.";
                MessageBox.Show(e.Message + addText, "Comment Helper Options");
                bRegFailure = true;
            }
        }

        /// <summary>
        /// Fills the template list with all the available options.
        /// </summary>
        public void FillTemplateList()
        {
            string[] tFileNames;
            string[] temp;
            string name;
            char[] chSlash = new char[1];
            // Split takes a char array, so the one separator is wrapped in an array.
            chSlash[0] = Path.DirectorySeparatorChar;

            // Only *.cht files in the top directory are listed; a directory that is gone lists
            // nothing.
            tFileNames = Directory.Exists(TemplateFileNames[0]) ? Directory.GetFiles(TemplateFileNames[0], "*.cht") : new String[0];
            lstTemplateFiles.Items.Clear();

            foreach (string f in tFileNames)
            {
                // Keeps the last segment separated by the platform's directory separator, e.g.
                // "C:\T\class.cht" becomes "class.cht".
                temp = f.Split(chSlash);
                // The inner loop leaves name holding the last element of the split.
                name = "";
                foreach (string s in temp)
                {
                    name = s;
                }

                lstTemplateFiles.Items.Add(name);
            }
            
        }

        /// <summary>
        /// Reads the options and template names from the registry, or writes them to it.
        /// </summary>
        public void AccessRegistry(bool _write)
        {
            // The write path stores the mask before the strings, so a failed mask write can stop
            // the rest.
            if (_write)
            {
                SetValueToRegistry(ConfigOptions);

                // Stops after the first failure, so the user sees one error box instead of eight.
                if (bRegFailure)
                    return;
                SetStringToRegistry("TemplateDir", TemplateFileNames[0]);
                SetStringToRegistry("FileCommentName", TemplateFileNames[1]);
                SetStringToRegistry("ClassCommentName", TemplateFileNames[2]);
                SetStringToRegistry("StructCommentName", TemplateFileNames[3]);
                SetStringToRegistry("EnumCommentName", TemplateFileNames[4]);
                SetStringToRegistry("FunctionCommentName", TemplateFileNames[5]);
                SetStringToRegistry("VariableCommentName", TemplateFileNames[6]);
                SetStringToRegistry("GenericCommentName", TemplateFileNames[7]);
            }
            else
            {
                // Overwrites every static field, which discards in-memory edits made since the
                // last OnOK.
                ConfigOptions = GetValueFromRegistry();
                TemplateFileNames[0] = GetStringFromRegistry("TemplateDir");
                TemplateFileNames[1] = GetStringFromRegistry("FileCommentName");
                TemplateFileNames[2] = GetStringFromRegistry("ClassCommentName");
                TemplateFileNames[3] = GetStringFromRegistry("StructCommentName");
                TemplateFileNames[4] = GetStringFromRegistry("EnumCommentName");
                TemplateFileNames[5] = GetStringFromRegistry("FunctionCommentName");
                TemplateFileNames[6] = GetStringFromRegistry("VariableCommentName");
                TemplateFileNames[7] = GetStringFromRegistry("GenericCommentName");
            }
        }

#region IDTToolsOptionsPage Members

        /// <summary>
        /// Returns the shared properties object the host uses for automation access to this page.
        /// </summary>
        public void GetProperties(ref object PropertiesObject)
        {
            PropertiesObject = _propertiesObject;
        }
 
        public void OnAfterCreated(DTE DTEObject)
        {
            string root = DTEObject.RegistryRoot;

            // E.g. a root containing "9.0" selects the 9.0 key path; any other root selects 8.0.
            bVS2008 = root.Contains("9.0");  // current is "8.0" or "9.0" for VS-2008.

            bRegFailure = false;
            // Forgetting the cleared directory means the first NEW in this session may clear
            // assignments again.
            ClearedTemplateDir = null;

            AccessRegistry(false);

            chkSmartInsert.Checked = !((ConfigOptions & 1) == 0);
            // If several Auto Save bits are set, the later checks win, so 8 beats 4 beats 2; if
            // none are set the list keeps no selection.
            if ((ConfigOptions & 2) != 0)
                cmbAutoSave.SelectedIndex = 0;
            if ((ConfigOptions & 4) != 0)
                cmbAutoSave.SelectedIndex = 1;
            if ((ConfigOptions & 8) != 0)
                cmbAutoSave.SelectedIndex = 2;
            chkBlockIndent.Checked = !((ConfigOptions & 16) == 0);
            chkLocation.Checked = !((ConfigOptions & 32) == 0);
            // Log bits are tested from lowest to highest and the first hit wins. E.g. mask 165
            // (1+4+32+128) gives Smart Insert on, "Ask to Save", Post Function checked and
            // "Warnings".
            if ((ConfigOptions & 64) != 0)
                cmbLogFile.SelectedIndex = 1;
            else if((ConfigOptions & 128) != 0)
                cmbLogFile.SelectedIndex = 2;
            else if((ConfigOptions & 256) != 0)
                cmbLogFile.SelectedIndex = 3;
            else
                cmbLogFile.SelectedIndex = 0;
            txtTemplateDirectory.Text = TemplateFileNames[0];

            // Needs TemplateFileNames[0] loaded first, since it lists that directory.
            FillTemplateList();

            // Starts on the File block; its text is set explicitly below because setting Checked
            // fires the handler only if the value changes.
            optFile.Checked = true;
            // Post Function applies only to the Function block, so it stays hidden until
            // optFunction is checked.
            chkLocation.Visible = false;
            txtTemplateFileName.Text = TemplateFileNames[1];

        }
 
        /// <summary>
        /// Nothing is undone here; edited names stay in the static array until the next
        /// OnAfterCreated reloads them.
        /// </summary>
        public void OnCancel()
        {
        }
 
        public void OnHelp()
        {
            string helptext = "Available Template Files\n";
            helptext += "* To change the Template Directory click on the button to the right of the directory name to browse folders.\n";
            helptext += "* The list shows all the available template files in the Template Directory.\n\n";
            helptext += "Comment Block Types\n";
            helptext += "1. Select a Comment Block Type to see the Assigned Template File name.\n";
            helptext += "2. To change the file name assignment for the selected comment block type click on the button to the right of the Assigned Template File name.\n";
            helptext += "3. Then double-click on a name in the list to assign it to the selected comment block type.\n\n";
            helptext += "Comment Helper Options\n";
            helptext += "* Click on the Smart Insert check box to toggle that feature on and off.\n\n";
            helptext += "* Click on the Post Function check box to toggle that feature on and off.\n\n";
            helptext += "* Select Auto Save from the drop down list.\n\n";
            helptext += "* Select Log File creation from the drop down list.\n\n";
            helptext += "Select OK to save or Cancel to ignore changes.";
            MessageBox.Show(helptext, "Comment Helper Options");
        }
 
        /// <summary>
        /// Rebuilds the mask from zero, so bits without a control are never kept.
        /// </summary>
        public void OnOK()
        {
            // collect options from the controls
            ConfigOptions = 0;
            ConfigOptions |= chkSmartInsert.Checked ? 1 : 0;
            // Index 0, 1 or 2 becomes 2, 4 or 8 through 2 << index, matching the bits read in
            // OnAfterCreated.
            if (cmbAutoSave.SelectedIndex > -1)
                ConfigOptions |= (2 << cmbAutoSave.SelectedIndex);
            ConfigOptions |= chkBlockIndent.Checked ? 16 : 0;
            ConfigOptions |= chkLocation.Checked ? 32 : 0;
            // Index 1, 2 or 3 becomes 64, 128 or 256 through 32 << index; index 0 (None) and -1
            // (typed text or no selection) add no bit.
            if (cmbLogFile.SelectedIndex > 0)
                ConfigOptions |= (32 << cmbLogFile.SelectedIndex);

            // write registry
            AccessRegistry(true);
        }
#endregion

        /// <summary>
        /// Each radio handler shows the stored name for its block; the unchecked button's event is
        /// ignored by the Checked test.
        /// </summary>
        private void optFile_CheckedChanged(object sender, EventArgs e)
        {
            if (optFile.Checked)
                txtTemplateFileName.Text = TemplateFileNames[1];
        }

        private void optClass_CheckedChanged_1(object sender, EventArgs e)
        {
            if (optClass.Checked)
                txtTemplateFileName.Text = TemplateFileNames[2];
        }

        private void optStruct_CheckedChanged_1(object sender, EventArgs e)
        {
            if (optStruct.Checked)
                txtTemplateFileName.Text = TemplateFileNames[3];
        }

        private void optEnum_CheckedChanged_1(object sender, EventArgs e)
        {
            if (optEnum.Checked)
                txtTemplateFileName.Text = TemplateFileNames[4];
        }

        private void optFunction_CheckedChanged_1(object sender, EventArgs e)
        {
            if (optFunction.Checked)
                txtTemplateFileName.Text = TemplateFileNames[5];
            // Runs on both check and uncheck, so leaving Function hides Post Function again.
            chkLocation.Visible = optFunction.Checked;
        }

        private void optVariable_CheckedChanged_1(object sender, EventArgs e)
        {
            if (optVariable.Checked)
                txtTemplateFileName.Text = TemplateFileNames[6];
        }

        private void optGeneric_CheckedChanged_1(object sender, EventArgs e)
        {
            if (optGeneric.Checked)
                txtTemplateFileName.Text = TemplateFileNames[7];
        }

        /// <summary>
        /// Each click toggles the list, so NEW both opens and cancels assignment mode.
        /// </summary>
        private void btnAssignNew_Click(object sender, EventArgs e)
        {
            // Assignments in a new directory start cleared unless the directory matches the saved
            // one or was already cleared, so a second NEW in the same directory keeps choices made
            // since.
            lstTemplateFiles.Enabled = !lstTemplateFiles.Enabled;

            // first time in enable list for a directory set template options to not assigned.
            if (lstTemplateFiles.Enabled && !TemplateFileNames[0].Equals(ClearedTemplateDir) && !(TemplateFileNames[0].Equals(GetStringFromRegistry("TemplateDir")))) // if dir doesn't match registry,
            {                                                                                               // a full list has to be encoded.
                // Only indexes 1 to 7 are cleared; index 0 keeps the directory.
                for (int i = 1; i < 8; i++)
                {
                    TemplateFileNames[i] = "<not assigned>";
                }
                txtTemplateFileName.Text = "<not assigned>";
                // Recorded so later NEW clicks in this directory skip the clearing.
                ClearedTemplateDir = TemplateFileNames[0];
            }

        }

        /// <summary>
        /// Shows a single-click choice as a preview; only a double-click stores it.
        /// </summary>
        private void lstTemplateFiles_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lstTemplateFiles.SelectedItem != null)
                txtTemplateFileName.Text = lstTemplateFiles.SelectedItem.ToString();
        }

        /// <summary>
        /// Commits the selected file to the slot of the checked block type and leaves assignment
        /// mode.
        /// </summary>
        private void lstTemplateFiles_DoubleClick(object sender, EventArgs e)
        {
            // Disabled first, so even a double-click with nothing selected ends assignment mode.
            lstTemplateFiles.Enabled = false;
            if (lstTemplateFiles.SelectedItem == null)
                return;
            txtTemplateFileName.Text = lstTemplateFiles.SelectedItem.ToString();

            // Radio buttons in one group allow one checked, so at most one branch stores a name.
            if (optFile.Checked)
            {
                TemplateFileNames[1] = txtTemplateFileName.Text;
                return;
            }

            if (optClass.Checked)
            {
                TemplateFileNames[2] = txtTemplateFileName.Text;
                return;
            }

            if (optStruct.Checked)
            {
                TemplateFileNames[3] = txtTemplateFileName.Text;
                return;
            }

            if (optEnum.Checked)
            {
                TemplateFileNames[4] = txtTemplateFileName.Text;
                return;
            }

            if (optFunction.Checked)
            {
                TemplateFileNames[5] = txtTemplateFileName.Text;
                return;
            }

            if (optVariable.Checked)
            {
                TemplateFileNames[6] = txtTemplateFileName.Text;
                return;
            }

            if (optGeneric.Checked)
            {
                TemplateFileNames[7] = txtTemplateFileName.Text;
                return;
            }

        }

        /// <summary>
        /// The dialog result is ignored; only the selected path is tested.
        /// </summary>
        private void btnBrowse_Click(object sender, EventArgs e)
        {
            folderBrowserDialog1.ShowDialog();

            // An empty path leaves the directory and list unchanged.
            if (!folderBrowserDialog1.SelectedPath.Equals(""))
            {
                txtTemplateDirectory.Text = folderBrowserDialog1.SelectedPath;
                // Changes only the in-memory directory; the registry is written on OK.
                TemplateFileNames[0] = txtTemplateDirectory.Text;
                FillTemplateList();
            }

        }
    }

    /// <summary>
    /// AutoDual gives automation clients a dual interface to call these properties.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual), ComVisible(true)]
    public class OptionPageProperties
    {

        /// <summary>
        /// Each access goes to the registry, so a value set here can differ from the page's static
        /// mask until the page reloads.
        /// </summary>
        public int CHConfigOptions
        {
            get
            {
                return OptionsPage.GetValueFromRegistry();
            }
            set
            {
                OptionsPage.SetValueToRegistry(value);
            }
        }

        /// <summary>
        /// Reads and writes only the File block's template name.
        /// </summary>
        public string FileTemplateName
        {
            get
            {
                return OptionsPage.GetStringFromRegistry("FileCommentName");
            }
            set
            {
                OptionsPage.SetStringToRegistry("FileCommentName", value);
            }
        }
    }

}
