/*
 * Sets which buttons a message box shows and what kind of box it is.
 */
namespace MinoLix.MessageBox
{
    public enum MessageBoxStyle
    {
        MB_NONE = 0,
        MB_YES,
        MB_YESNO,
        MB_YESNOCANCEL,
        MB_OK,
        MB_OKCANCEL,
        MB_QUANTITY
    }

    public enum MessageBoxType
    {
        MB_TYPE_NONE = 0,
        /// <summary>
        /// The types after NONE start at 1001, so SAVE_MODEL is 1002; CUSTOM is 65535.
        /// </summary>
        MB_TYPE_CLEAR_CANVAS = 1001,
        MB_TYPE_SAVE_MODEL,
        MB_TYPE_CUSTOM = ushort.MaxValue
    }
}
