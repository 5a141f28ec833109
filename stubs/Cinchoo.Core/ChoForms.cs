// Stand-in for the Cinchoo framework's plug-in editor and expression evaluator dialogs: plain Windows Forms
// dialogs with the members the program calls.
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Cinchoo.Core
{
    /// <summary>
    /// Edits a plug-ins definition file: its groups, their plug-ins (added with a script type, or removed) and each
    /// plug-in's script. ToXml gives the edited definition.
    /// </summary>
    public class ChoPlugInEditor : Form
    {
        private readonly ChoPlugInsDefinition _definition;
        private readonly ListBox _lstGroups = new ListBox { Dock = DockStyle.Left, Width = 150, DisplayMember = "Name" };
        private readonly ListBox _lstPlugIns = new ListBox { Dock = DockStyle.Left, Width = 150, DisplayMember = "Name" };
        private readonly ComboBox _cboScriptType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly TextBox _txtScript = new TextBox { Dock = DockStyle.Fill, Multiline = true, AcceptsReturn = true, AcceptsTab = true, WordWrap = false, ScrollBars = ScrollBars.Both, Font = new Font(FontFamily.GenericMonospace, 9) };

        public event EventHandler<ChoPlugInEventArgs> BeforeAddNewPlugIn;

        public ChoPlugInEditor(string plugInDefFilePath, string plugInGroupName)
        {
            Text = "PlugIns";
            Size = new Size(900, 550);
            StartPosition = FormStartPosition.CenterParent;

            // Loading the editor's settings lets their AfterConfigurationObjectLoaded handlers adjust them.
            new ChoPlugInEditorSettings().Reset();
            _definition = ChoPlugInsDefinition.Parse(File.ReadAllText(plugInDefFilePath));

            Button btnAdd = new Button { Text = "Add" };
            Button btnRemove = new Button { Text = "Remove" };
            Button btnOK = new Button { Text = "OK", DialogResult = DialogResult.OK };
            FlowLayoutPanel commands = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            _cboScriptType.DataSource = Enum.GetValues(typeof(ChoScriptType));
            commands.Controls.AddRange(new Control[] { _cboScriptType, btnAdd, btnRemove, btnOK });
            // Docking goes from the last control added to the first, so the commands span the top and the script fills the rest.
            Controls.AddRange(new Control[] { _txtScript, _lstPlugIns, _lstGroups, commands });
            AcceptButton = btnOK;

            _lstGroups.SelectedIndexChanged += (sender, e) =>
            {
                _lstPlugIns.Items.Clear();
                if (SelectedGroup != null)
                    _lstPlugIns.Items.AddRange(SelectedGroup.PlugIns.ToArray());
                ShowScript();
            };
            _lstPlugIns.SelectedIndexChanged += (sender, e) => ShowScript();
            _txtScript.TextChanged += (sender, e) =>
            {
                if (SelectedPlugIn != null && !_txtScript.ReadOnly)
                    SelectedPlugIn.ScriptText = _txtScript.Text;
            };
            btnAdd.Click += (sender, e) => AddPlugIn();
            btnRemove.Click += (sender, e) =>
            {
                if (SelectedPlugIn == null)
                    return;
                SelectedGroup.PlugIns.Remove(SelectedPlugIn);
                _lstPlugIns.Items.Remove(SelectedPlugIn);
            };

            _lstGroups.Items.AddRange(_definition.Groups.ToArray());
            _lstGroups.SelectedItem = _definition.Groups.FirstOrDefault(group => group.Name == plugInGroupName);
        }

        private ChoPlugInsGroup SelectedGroup
        {
            get { return _lstGroups.SelectedItem as ChoPlugInsGroup; }
        }

        private ChoPlugInBuilderProperty SelectedPlugIn
        {
            get { return _lstPlugIns.SelectedItem as ChoPlugInBuilderProperty; }
        }

        private void ShowScript()
        {
            _txtScript.ReadOnly = true;
            _txtScript.Text = SelectedPlugIn == null ? String.Empty : SelectedPlugIn.ScriptText;
            _txtScript.ReadOnly = SelectedPlugIn == null || SelectedPlugIn.IsScriptReadonly;
        }

        private void AddPlugIn()
        {
            ChoPlugInsGroup group = SelectedGroup;
            if (group == null)
                return;

            ChoPlugInBuilderProperty plugIn = new ChoPlugInBuilderProperty { Name = "PlugIn{0}".FormatString(group.PlugIns.Count + 1), ScriptType = (ChoScriptType)_cboScriptType.SelectedItem };
            // Handlers may fill in the new plug-in's script, such as a template for the group.
            BeforeAddNewPlugIn?.Invoke(this, new ChoPlugInEventArgs(group.Name, new ChoPlugInBuilder(plugIn)));
            group.PlugIns.Add(plugIn);
            _lstPlugIns.Items.Add(plugIn);
            _lstPlugIns.SelectedItem = plugIn;
        }

        public string ToXml()
        {
            return _definition.ToXml();
        }
    }

    public class ChoExprEvaluateEventArgs : EventArgs
    {
        public bool SingleExpr { get; set; }
        public string ExprText { get; set; }
        public string ContextText { get; set; }
        public bool Handled { get; set; }
    }

    /// <summary>
    /// Tries expressions on a sample text: Evaluate raises the Evaluate event with the expression, the context text
    /// and the single-expression flag, and shows the ContextText the handler gives back.
    /// </summary>
    public class ChoExprEvaluatorFrm : Form
    {
        private readonly TextBox _txtExpression = new TextBox { Dock = DockStyle.Fill, Multiline = true, Height = 80 };
        private readonly TextBox _txtContext = new TextBox { Dock = DockStyle.Fill };
        private readonly CheckBox _chkSingleExpr = new CheckBox { Text = "Single expression", AutoSize = true };
        private readonly TextBox _txtResult = new TextBox { Dock = DockStyle.Fill, ReadOnly = true, Multiline = true, Height = 80 };

        public event EventHandler<ChoExprEvaluateEventArgs> Evaluate;

        public ChoExprEvaluatorFrm()
        {
            Text = "Expression Evaluator";
            Size = new Size(600, 360);
            StartPosition = FormStartPosition.CenterParent;

            Button btnEvaluate = new Button { Text = "Evaluate" };
            Button btnOK = new Button { Text = "OK", DialogResult = DialogResult.OK };
            Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            FlowLayoutPanel commands = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoSize = true };
            commands.Controls.AddRange(new Control[] { _chkSingleExpr, btnEvaluate, btnOK, btnCancel });

            TableLayoutPanel layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2 };
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            layout.Controls.Add(new Label { Text = "Expression", AutoSize = true }, 0, 0);
            layout.Controls.Add(_txtExpression, 1, 0);
            layout.Controls.Add(new Label { Text = "Context", AutoSize = true }, 0, 1);
            layout.Controls.Add(_txtContext, 1, 1);
            layout.Controls.Add(new Label { Text = "Result", AutoSize = true }, 0, 2);
            layout.Controls.Add(_txtResult, 1, 2);
            layout.Controls.Add(commands, 1, 3);
            Controls.Add(layout);
            CancelButton = btnCancel;

            btnEvaluate.Click += (sender, e) =>
            {
                ChoExprEvaluateEventArgs args = new ChoExprEvaluateEventArgs { SingleExpr = _chkSingleExpr.Checked, ExprText = _txtExpression.Text, ContextText = _txtContext.Text };
                try
                {
                    Evaluate?.Invoke(this, args);
                    _txtResult.Text = args.Handled ? args.ContextText : String.Empty;
                }
                catch (Exception ex)
                {
                    _txtResult.Text = ex.Message;
                }
            };
        }

        public string ExpressionText
        {
            get { return _txtExpression.Text; }
            set { _txtExpression.Text = value; }
        }
    }
}
