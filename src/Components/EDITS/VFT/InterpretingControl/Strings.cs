/*
 * Holds a constant session name used by the interpreting control.
 */
using System.Windows.Forms;
using STMCommon;
using System.Media;

namespace InterpretingControl
{
    public class Strings
    {
        public const string STSSessionName = "STSDelegates";
    }
}
