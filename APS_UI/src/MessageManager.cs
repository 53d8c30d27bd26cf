using System;
using System.Windows.Forms;

namespace APS_UI
{
    /// <summary>
    /// Shows error and question message boxes for the GUI.
    /// </summary>
    public static class MessageManager
    {
        /// <summary>
        /// When set (tests), every message goes to it as (text, caption) instead of a message box;
        /// its answer is what ShowQuestionMessage returns.
        /// </summary>
        public static Func<string, string, DialogResult> MessageHandler;

        public static void ShowErrorMessage(string text, string caption)
        {
            if (MessageHandler != null)
                MessageHandler(text, caption);
            else
                MessageBox.Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Asks a Yes/No question; returns DialogResult.Yes or DialogResult.No.
        /// </summary>
        public static DialogResult ShowQuestionMessage(string text, string caption)
        {
            if (MessageHandler != null)
                return MessageHandler(text, caption);
            return MessageBox.Show(text, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        }
    }
}
