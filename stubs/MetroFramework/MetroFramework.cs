// Stand-in for the MetroFramework UI library, which no package registry here serves. It holds
// only the types and members that the program calls, as plain Windows Forms controls.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace MetroFramework
{
    public static class MetroMessageBox
    {
        public static DialogResult Show(IWin32Window owner, string message, string title, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(owner, message, title, buttons, icon);
        }
    }
}

namespace MetroFramework.Forms
{
    public class MetroForm : Form
    {
    }
}

namespace MetroFramework.Controls
{
    public class MetroPanel : Panel
    {
    }

    /// <summary>
    /// A tile is a button that also shows a count in its lower left corner when it is above 0.
    /// </summary>
    public class MetroTile : Button
    {
        private int tileCount;

        public int TileCount
        {
            get { return tileCount; }
            set { tileCount = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (tileCount > 0)
            {
                TextRenderer.DrawText(e.Graphics, tileCount.ToString(), Font, new Point(6, Height - Font.Height - 6), ForeColor);
            }
        }
    }

    public class MetroTabControl : TabControl
    {
    }

    public class MetroTabPage : TabPage
    {
    }

    public class MetroLabel : Label
    {
    }

    public class MetroCheckBox : CheckBox
    {
    }

    public class MetroButton : Button
    {
    }

    public class MetroTextBox : TextBox
    {
    }

    public class MetroComboBox : ComboBox
    {
    }

    public class MetroContextMenu : ContextMenuStrip
    {
        public MetroContextMenu(IContainer container) : base(container)
        {
        }
    }

    public class MetroLink : Button
    {
    }
}
