/*
 * Renders a small Markdown subset line by line into a read-only RichTextBox: code fences, three
 * heading levels, quotes, bullet and numbered lists, and **bold** spans. Setting Markdown or
 * AccentColor clears and rebuilds the whole view. Each line is appended with its markers stripped,
 * then selected and given its colour and font. ApplyInlineBold then reformats the bold runs inside
 * it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace DralaRia.Core
{
    [Category("DralaRia Modern Components"), Description("MD files viewer.")]
    public class ZenMarkdownView : UserControl
    {
        private string markdown=string.Empty;
        private Color accent=ZenTheme.Primary;
        private readonly RichTextBox preview;

        [Category("DralaRia Markdown"), DefaultValue("")]
        public string Markdown { get => markdown; set { markdown=value??string.Empty; RenderMarkdown(); } }
        [Category("DralaRia Appearance")]
        public Color AccentColor { get => accent; set { accent=value; RenderMarkdown(); } }
        [Browsable(false)]
        public RichTextBox PreviewControl => preview;

        public ZenMarkdownView()
        {
            Size=new Size(560,420);
            BackColor=ZenTheme.Background;
            preview=new RichTextBox{Dock=DockStyle.Fill,ReadOnly=true,BorderStyle=BorderStyle.None,BackColor=ZenTheme.Background,ForeColor=ZenTheme.Foreground,Font=new Font("Segoe UI",10F),DetectUrls=true,ScrollBars=RichTextBoxScrollBars.Vertical,HideSelection=false};
            Controls.Add(preview);
        }

        public void SetMarkdown(string text)=>Markdown=text;
        public void Clear()=>Markdown=string.Empty;

        private void RenderMarkdown()
        {
            if(preview==null) return;
            preview.SuspendLayout();preview.Clear();
            // CRLF and lone CR become LF, so each line break splits exactly once.
            string[] lines=markdown.Replace("\r\n","\n").Replace('\r','\n').Split('\n');
            bool inCode=false;
            foreach(string raw in lines)
            {
                // A fence line only toggles code mode and is not shown. Markers inside code are
                // left as typed.
                if(raw.TrimStart().StartsWith("```")) { inCode=!inCode; continue; }
                int start=preview.TextLength; string text=raw; FontStyle style=FontStyle.Regular; float size=10F; Color color=ZenTheme.Foreground;
                if(inCode) { style=FontStyle.Regular; color=ZenTheme.Accent; size=9.5F; }
                else if(raw.StartsWith("### ")) { text=raw.Substring(4); style=FontStyle.Bold; size=12F; color=accent; }
                else if(raw.StartsWith("## ")) { text=raw.Substring(3); style=FontStyle.Bold; size=15F; color=accent; }
                else if(raw.StartsWith("# ")) { text=raw.Substring(2); style=FontStyle.Bold; size=19F; color=accent; }
                else if(raw.StartsWith("> ")) { text="  │  "+raw.Substring(2); color=ZenTheme.Muted; style=FontStyle.Italic; }
                else if(raw.StartsWith("- ") || raw.StartsWith("* ")) text="  •  "+raw.Substring(2);
                else if(Regex.IsMatch(raw,"^\\d+\\. ")) text="  "+raw;
                // Keeps the text with its ** markers so ApplyInlineBold can find bold spans at
                // their offsets before stripping.
                string marked=text;
                if(!inCode) text=Regex.Replace(text,"\\*\\*(.+?)\\*\\*","$1");
                preview.AppendText(text+Environment.NewLine);
                int length=preview.TextLength-start;
                // Inline bold is skipped on any line starting with '#', including headings that
                // are already bold throughout.
                if(length>0) { preview.Select(start,length); preview.SelectionColor=color; preview.SelectionFont=new Font("Segoe UI",size,style); if(!inCode && !raw.StartsWith("#")) ApplyInlineBold(start,marked); if(inCode) preview.SelectionBackColor=Color.FromArgb(24,ZenTheme.Accent); }
            }
            preview.Select(0,0);preview.SelectionColor=ZenTheme.Foreground;preview.ResumeLayout();
        }
        private void ApplyInlineBold(int start,string text)
        {
            int removed=0;
            foreach(Match m in Regex.Matches(text,@"\*\*(.+?)\*\*"))
            {
                // Each earlier match removed four marker characters from the shown text, so later
                // offsets shift back 4 per match. In "a **b** **c**", the second match at 8 maps
                // to start+4, with length 1.
                int index=start+m.Index-removed,length=m.Length-4;
                removed+=4;
                if(length<=0) continue;
                preview.Select(index,length);
                preview.SelectionFont=new Font("Segoe UI",10F,FontStyle.Bold);
                preview.SelectionColor=ZenTheme.Foreground;
            }
        }
    }
}
