/*
 * Shows a modal message dialog in which each http or https address in the text, as found by the
 * regex, becomes a link that is handed to Process.Start when clicked. The constructor lays out an
 * optional system icon, a word-wrapped link label and an OK button, and the form auto-sizes around
 * them. Show builds the box, shows it over its owner and disposes it.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Nonlinear.CustomerService.Reporting
{
    /// <summary>
    /// A modal message box whose http and https addresses are links that open them.
    /// </summary>
    internal class HyperlinkMessageBox : Form
    {
        private static readonly Regex address = new Regex(@"https?://[^\s""<>]+[^\s""<>.,;:!?)]");

        private HyperlinkMessageBox(string text, string caption, MessageBoxIcon icon)
        {
            Text = caption;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Padding = new Padding(12);

            var message = new LinkLabel { Text = text, Location = new Point(12, 12) };
            // Lines wrap at 400 pixels and the height grows with the number of wrapped lines; 8
            // pixels are added so the measured text is not clipped.
            message.Size = TextRenderer.MeasureText(text, message.Font, new Size(400, 0), TextFormatFlags.WordBreak) + new Size(8, 8);
            // Each link covers the match's position in the text and carries the address as its
            // LinkData, which the click handler casts back to a string.
            foreach (Match match in address.Matches(text))
                message.Links.Add(match.Index, match.Length, match.Value);
            message.LinkClicked += (sender, e) => OpenLink((string)e.Link.LinkData);
            Icon systemIcon = SystemIconOf(icon);
            if (systemIcon != null)
            {
                Controls.Add(new PictureBox { Image = systemIcon.ToBitmap(), Size = systemIcon.Size, Location = new Point(12, 12) });
                // Moves the text right of the icon by the icon's width plus a 12 pixel gap, so the
                // button placed below uses the shifted edge.
                message.Left += systemIcon.Width + 12;
            }
            Controls.Add(message);

            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            // Right-aligns the button with the text and puts it 12 pixels below it; this must come
            // after the icon shift, since it reads message.Right.
            ok.Location = new Point(message.Right - ok.Width, message.Bottom + 12);
            Controls.Add(ok);
            AcceptButton = ok;
            // Both Enter and Escape close the box with the OK result.
            CancelButton = ok;
        }

        /// <summary>
        /// Where no program opens the address, the box stays as it is.
        /// </summary>
        private static void OpenLink(string link)
        {
            try
            {
                Process.Start(link);
            }
            catch (Win32Exception)
            {
            }
        }

        private static Icon SystemIconOf(MessageBoxIcon icon)
        {
            switch (icon)
            {
                case MessageBoxIcon.Error: return SystemIcons.Error;
                case MessageBoxIcon.Question: return SystemIcons.Question;
                case MessageBoxIcon.Warning: return SystemIcons.Warning;
                case MessageBoxIcon.Information: return SystemIcons.Information;
                // MessageBoxIcon.None, and any other value, gives no picture, and the text stays
                // at the left margin.
                default: return null;
            }
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxIcon icon)
        {
            // A form shown with ShowDialog is not disposed when it closes, so the using block
            // releases it once the dialog returns.
            using (var box = new HyperlinkMessageBox(text, caption, icon))
                return box.ShowDialog(owner);
        }
    }
}
