using System.Windows.Forms;
using System.Xml.Serialization;

namespace LanguageEditor
{
    /// <summary>
    /// Status of a particular translation
    /// </summary>
    public enum LanguageStatus
    {
        /// <summary>
        /// Numbering starts at 0 in declaration order; reordering changes the values.
        /// </summary>
        StatusNew = 0,
        StatusUnfinished,
        StatusFinished
    }

}
