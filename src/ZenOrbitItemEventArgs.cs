/*
 * Event data carrying an item's index and its string value, both set once at construction.
 */
using System;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DralaRia.Core
{
    public sealed class ZenOrbitItemEventArgs : EventArgs { public int Index { get; private set; } public string Item { get; private set; } public ZenOrbitItemEventArgs(int index,string item){Index=index;Item=item;} }
}
