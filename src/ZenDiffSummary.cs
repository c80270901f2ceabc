using System;
using System.Windows.Forms;
namespace DralaRia.Core{public sealed class ZenDiffSummaryEventArgs:EventArgs{public int Added{get;private set;}public int Removed{get;private set;}public int Unchanged{get;private set;}public ZenDiffSummaryEventArgs(int a,int r,int u){Added=a;Removed=r;Unchanged=u;}}}
