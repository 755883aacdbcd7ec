using SydeDex.common;
using System.Windows.Forms;

namespace PluginUpdater.common
{
    /// <summary>
    /// A message box titled MESSAGE_TITLE, with the icon of its type.
    /// </summary>
    public class MessageDialog
    {
        public const int INFO_MESSAGE = 0;
        public const int ERROR_MESSAGE = 1;

        public static void ShowInstance(string message, int type)
        {
            MessageBox.Show(message, LanguageOption.LANGUAGE_DICT[LanguageOption.MESSAGE_TITLE], MessageBoxButtons.OK,
                type == ERROR_MESSAGE ? MessageBoxIcon.Error : MessageBoxIcon.Information);
        }
    }
}
