// Stand-in for the Cinchoo framework's WPF and dialog helpers: only the members the program calls.
using Cinchoo.Core.Configuration;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using System.Windows.Forms;

namespace Cinchoo.Core.WPF
{
    /// <summary>
    /// A binding source whose members are T's: bindings read and write them on UnderlyingSource, and hear of every
    /// member set, load and reset of T, through any of its instances.
    /// </summary>
    public class ChoWPFBindableConfigObject<T> : DynamicObject, INotifyPropertyChanged
        where T : ChoConfigurableObject, new()
    {
        public ChoWPFBindableConfigObject()
        {
            UnderlyingSource = new T();
            UnderlyingSource.AfterConfigurationObjectMemberSet += (sender, e) => RaisePropertyChanged(e.MemberName);
            UnderlyingSource.AfterConfigurationObjectLoaded += (sender, e) => RaisePropertyChanged(String.Empty);
        }

        public T UnderlyingSource { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public override IEnumerable<string> GetDynamicMemberNames()
        {
            return typeof(T).GetProperties().Select(member => member.Name);
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            PropertyInfo member = typeof(T).GetProperty(binder.Name);
            result = member == null ? null : member.GetValue(UnderlyingSource);
            return member != null;
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            PropertyInfo member = typeof(T).GetProperty(binder.Name);
            if (member == null)
                return false;

            member.SetValue(UnderlyingSource, ChoConfigurableObject.ConvertTo(value, member.PropertyType));
            return true;
        }
    }

    /// <summary>
    /// Shows the wait cursor over the program until disposed.
    /// </summary>
    public class ChoWPFWaitCursor : IDisposable
    {
        private readonly System.Windows.Input.Cursor _previousCursor;

        public ChoWPFWaitCursor()
        {
            _previousCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
        }

        public void Dispose()
        {
            Mouse.OverrideCursor = _previousCursor;
        }
    }
}

namespace Cinchoo.Core.Win32.Dialogs
{
    /// <summary>
    /// Windows Forms' folder dialog. It has no edit box and shows folders only, so ShowEditBox,
    /// ShowFullPathInEditBox, ShowBothFilesAndFolders and NewStyle are kept but change nothing.
    /// </summary>
    public class ChoFolderBrowserDialog
    {
        public string Description { get; set; }
        public bool ShowNewFolderButton { get; set; }
        public bool ShowEditBox { get; set; }
        public bool ShowBothFilesAndFolders { get; set; }
        public bool NewStyle { get; set; }
        public bool ShowFullPathInEditBox { get; set; }
        public string SelectedPath { get; set; }
        public Environment.SpecialFolder RootFolder { get; set; }

        public DialogResult ShowDialog()
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog { Description = Description, ShowNewFolderButton = ShowNewFolderButton, SelectedPath = SelectedPath, RootFolder = RootFolder })
            {
                DialogResult result = dialog.ShowDialog();
                SelectedPath = dialog.SelectedPath;
                return result;
            }
        }
    }
}
