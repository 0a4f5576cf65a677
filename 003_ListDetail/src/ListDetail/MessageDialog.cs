using System;
using System.Windows;

namespace ListDetail
{
    // Asks a question on a MessageBox; OK answers yes.
    public static class MessageDialog
    {
        /// <summary>
        /// The callback runs before AskYesNo returns.
        /// </summary>
        public static void AskYesNo(Action<bool> answer, string caption, string text)
        {
            answer(MessageBox.Show(text, caption, MessageBoxButton.OKCancel) == MessageBoxResult.OK);
        }
    }
}
