using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace autopilot_control_panel.Tests
{
    /// <summary>
    /// The property grid's side of a drop-down editor: DropDownControl shows the editor's control
    /// in a window and hands it to the test, which plays the user; CloseDropDown is what Apply
    /// calls.
    /// </summary>
    public sealed class EditorService : IServiceProvider, ITypeDescriptorContext, IWindowsFormsEditorService
    {
        private readonly Action<Control> user;
        public bool DropDownClosed;

        public EditorService(Action<Control> user)
        {
            this.user = user;
        }

        /// <summary>
        /// Edits the page's property with the editor its attributes name and writes the result
        /// back through the property, as the grid does.
        /// </summary>
        public void Edit(object page, string property)
        {
            PropertyDescriptor descriptor = TypeDescriptor.GetProperties(page)[property];
            System.Drawing.Design.UITypeEditor editor = (System.Drawing.Design.UITypeEditor)descriptor.GetEditor(typeof(System.Drawing.Design.UITypeEditor));
            descriptor.SetValue(page, editor.EditValue(this, this, descriptor.GetValue(page)));
        }

        public object GetService(Type serviceType)
        {
            return serviceType == typeof(IWindowsFormsEditorService) ? this : null;
        }

        public void DropDownControl(Control control)
        {
            using (Form host = new Form())
            {
                host.ClientSize = control.Size;
                host.Controls.Add(control);
                host.Show();
                Application.DoEvents();
                user(control);
                host.Controls.Remove(control);
            }
        }

        public void CloseDropDown()
        {
            DropDownClosed = true;
        }

        public DialogResult ShowDialog(Form dialog)
        {
            throw new NotSupportedException();
        }

        public IContainer Container => null;
        public object Instance => null;
        public PropertyDescriptor PropertyDescriptor => null;
        public bool OnComponentChanging() => true;
        public void OnComponentChanged() { }
    }
}
