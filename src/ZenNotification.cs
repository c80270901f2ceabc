/*
 * Shows a dismissible message bar whose left stripe and tinted background follow the notification
 * type. Once the inner label exists, the Text property reads and writes the label. The close
 * button hides the whole control, then raises Dismissed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DralaRia.Core
{
    [System.ComponentModel.Category("DralaRia Modern Controls"), System.ComponentModel.Description("Colored inline message with variants and a dismiss action")]
    public class ZenNotification : UserControl
    {
        private readonly Panel stripe; private readonly Label messageLabel; private readonly Button closeButton; private ZenNotificationType type;
        [System.ComponentModel.Category("DralaRia Notification"), System.ComponentModel.DefaultValue(ZenNotificationType.Information)]
        public ZenNotificationType Type { get=>type; set{type=value;ApplyType();} }
        [System.ComponentModel.Category("DralaRia Notification")]
        public override string Text { get=>messageLabel==null?base.Text:messageLabel.Text; set { if(messageLabel!=null)messageLabel.Text=value??""; else base.Text=value; } }
        [System.ComponentModel.Category("DralaRia Notification"), System.ComponentModel.DefaultValue(true)]
        public bool ShowCloseButton { get=>closeButton.Visible; set=>closeButton.Visible=value; }
        public event EventHandler Dismissed;
        public ZenNotification(){Height=44;MinimumSize=new Size(120,36);BackColor=ZenTheme.Surface;Padding=new Padding(0);
            stripe=new Panel{Dock=DockStyle.Left,Width=4};
            closeButton=new Button{Dock=DockStyle.Right,Width=34,Text="×",FlatStyle=FlatStyle.Flat,BackColor=ZenTheme.Surface,ForeColor=ZenTheme.Muted,Font=new Font("Segoe UI",12F),Cursor=Cursors.Hand};closeButton.FlatAppearance.BorderSize=0;
            messageLabel=new Label{Dock=DockStyle.Fill,TextAlign=ContentAlignment.MiddleLeft,Padding=new Padding(12,0,6,0),ForeColor=ZenTheme.Foreground,Font=ZenTheme.DefaultFont,AutoEllipsis=true};
            // The fill label is added first and the stripe last, so docking places the stripe at
            // the left edge, the button at the right, and gives the label the remaining space.
            Controls.Add(messageLabel);Controls.Add(closeButton);Controls.Add(stripe);closeButton.Click+=(s,e)=>{Visible=false;Dismissed?.Invoke(this,EventArgs.Empty);};ApplyType();}
        /// <summary>
        /// Success, Warning and Error each get their own colour, and any other type uses Primary.
        /// The background is that colour at alpha 34.
        /// </summary>
        private void ApplyType(){if(stripe==null)return;Color c=type==ZenNotificationType.Success?ZenTheme.Accent:type==ZenNotificationType.Warning?Color.FromArgb(255,190,70):type==ZenNotificationType.Error?ZenTheme.Danger:ZenTheme.Primary;stripe.BackColor=c;BackColor=Color.FromArgb(34,c);messageLabel.ForeColor=ZenTheme.Foreground;}
    }
}
