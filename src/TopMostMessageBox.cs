using System.Windows.Forms;

namespace NorreRen
{
    // A message box that stays above other windows: its owner is a tiny top-most form.
    public static class TopMostMessageBox
    {
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons)
        {
            using (var topMostForm = new Form { TopMost = true, ShowInTaskbar = false, FormBorderStyle = FormBorderStyle.None, Size = new System.Drawing.Size(1, 1) })
            {
                topMostForm.Show();
                return MessageBox.Show(topMostForm, text, caption, buttons);
            }
        }
    }
}
