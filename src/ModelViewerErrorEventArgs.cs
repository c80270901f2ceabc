using System;
using System.Windows.Forms;


namespace DralaRia.Core
{
    /// <summary>
    /// 提供關於 <see cref="ModelViewerErrorEventArgs"/> 的資訊。
    /// </summary>
    public sealed class ModelViewerErrorEventArgs : EventArgs
    {

        /// <summary>
        /// 錯誤發生時相關的文字訊息。
        /// </summary>
        public string Message { get; private set; }

        /// <summary>
        /// 錯誤發生時的相關的例外處理。
        /// </summary>
        public Exception Exception { get; private set; }

        /// <summary>
        /// 建立新的 <see cref="ModelViewerErrorEventArgs"/>。
        /// </summary>
        /// <param name="message">這個錯誤相關的文字訊息。</param>
        /// <param name="exception">這個錯誤發生時的相關的例外處理。</param>
        public ModelViewerErrorEventArgs(string message, Exception exception)
        {
            // Both values are stored exactly as passed, with no null check, and the private
            // setters keep them fixed after construction, so handlers should expect either to be
            // null.
            Message = message;
            // Subscribers can use this to rethrow or log the original error rather than relying
            // only on the message text.
            Exception = exception;
        }

    }
}
