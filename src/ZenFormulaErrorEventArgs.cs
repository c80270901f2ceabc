/*
 * Event data holding a single message string set at construction.
 */
using System;

namespace DralaRia.Core
{
    public sealed class ZenFormulaErrorEventArgs : EventArgs { public string Message { get; private set; } public ZenFormulaErrorEventArgs(string message) { Message = message; } }
}
