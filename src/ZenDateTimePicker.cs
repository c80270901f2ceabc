using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace DralaRia.Core{[ToolboxBitmap(typeof(DateTimePicker)),Category("DralaRia Modern Controls")]public class ZenDateTimePicker:DateTimePicker{public ZenDateTimePicker(){CalendarMonthBackground=ZenTheme.Surface;CalendarForeColor=ZenTheme.Foreground;CalendarTitleBackColor=ZenTheme.Primary;CalendarTitleForeColor=Color.White;CalendarTrailingForeColor=ZenTheme.Muted;Font=ZenTheme.DefaultFont;Format=DateTimePickerFormat.Short;}}}
