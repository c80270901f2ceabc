using System;
using System.Drawing;
using System.Windows.Forms;
using DralaRia.Core;

namespace DralaRia.Example
{
    /// <summary>
    /// Opens one form with a page for each public control of DralaRia.Core, each made with its
    /// default constructor, under a ZenMenuStrip and with a ZenContextMenuStrip.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Form form = new Form { Text = "DralaRia.Core", Size = new Size(1000, 700), BackColor = ZenTheme.Background, ForeColor = ZenTheme.Foreground };
            TabControl tabs = new TabControl { Dock = DockStyle.Fill };
            foreach (Type type in typeof(ZenTheme).Assembly.GetExportedTypes())
            {
                // The menus have their own places below. ZenMediaPlayer hosts Windows Media Player,
                // which exists only on Windows.
                if (type.IsAbstract || !typeof(Control).IsAssignableFrom(type) || typeof(ToolStrip).IsAssignableFrom(type) || type.GetConstructor(Type.EmptyTypes) == null) continue;
                if (type == typeof(ZenMediaPlayer) && Environment.OSVersion.Platform != PlatformID.Win32NT) continue;
                TabPage page = new TabPage(type.Name) { BackColor = ZenTheme.Background, ForeColor = ZenTheme.Foreground };
                Control control = (Control)Activator.CreateInstance(type);
                control.Location = new Point(16, 16);
                page.Controls.Add(control);
                tabs.TabPages.Add(page);
            }
            ZenMenuStrip menu = new ZenMenuStrip();
            menu.Items.Add("Close", null, (s, e) => form.Close());
            ZenContextMenuStrip context = new ZenContextMenuStrip();
            context.Items.Add("Close", null, (s, e) => form.Close());
            form.Controls.Add(tabs);
            form.Controls.Add(menu);
            form.MainMenuStrip = menu;
            form.ContextMenuStrip = context;
            Application.Run(form);
        }
    }
}
