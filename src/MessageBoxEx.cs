using System.Windows;

namespace PTest
{
    /// <summary>
    /// Images that MessageBoxEx shows; each stands for the MessageBoxImage of its name.
    /// </summary>
    public enum MessageBoxExImage
    {
        Information = MessageBoxImage.Information,
        Error = MessageBoxImage.Error
    }

    /// <summary>
    /// Shows a WPF message box, with the caption first and then the text.
    /// </summary>
    public static class MessageBoxEx
    {
        public static MessageBoxResult Show(string caption, string text, MessageBoxButton button, MessageBoxExImage image)
        {
            return MessageBox.Show(text, caption, button, (MessageBoxImage) image);
        }
    }
}
